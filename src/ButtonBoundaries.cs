using UnityEngine;

/// <summary>
/// Named regions of a button, each marked by four child objects at its top, bottom, left and right
/// edges (world x and y; z is ignored).
/// </summary>
public class ButtonBoundaries : MonoBehaviour
{
	[System.Serializable]
	public class BoundaryPoints
	{
		public string name;
		public GameObject top;
		public GameObject bottom;
		public GameObject left;
		public GameObject right;

		public bool is_within(Vector3 point)
		{
			return point.x >= left.transform.position.x && point.x <= right.transform.position.x
				&& point.y >= bottom.transform.position.y && point.y <= top.transform.position.y;
		}

		public Vector3 clamp_within(Vector3 point)
		{
			point.x = Mathf.Clamp(point.x, left.transform.position.x, right.transform.position.x);
			point.y = Mathf.Clamp(point.y, bottom.transform.position.y, top.transform.position.y);
			return point;
		}
	}

	[SerializeField] private BoundaryPoints[] m_boundaries = null;

	public BoundaryPoints get_boundary_by_name(string boundary_name)
	{
		foreach (BoundaryPoints boundary in m_boundaries)
		{
			if (boundary.name == boundary_name)
			{
				return boundary;
			}
		}
		return null;
	}
}
