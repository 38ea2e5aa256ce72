/*
 * Fills TextMesh labels from a template made of a prefix, the "#TOKEN" marker and a postfix, and
 * takes the value from a callback on each refresh. Each nested subclass keeps one getter delegate.
 * Its update_text_mesh writes the template with every token replaced by the current value, and
 * writes nothing while the mesh or the delegate is null. The protected overload swaps the target
 * mesh without rebuilding the template.
 */
using UnityEngine;

public abstract class GameUITextInfo
{
	public class TextInfoFloat : TextInfoBase
	{
		private GameBase.GetFloatDelegate m_get_float_delegate = null;
		
		public TextInfoFloat(TextMesh text_mesh, string prefix, string postfix, GameBase.GetFloatDelegate get_float_delegate)
		{
			init(text_mesh, prefix + TOKEN_STR + postfix);
			m_get_float_delegate = get_float_delegate;
		}
		
		public override void update_text_mesh()
		{
			if ((m_text_mesh != null) && (m_get_float_delegate != null))
			{
				// Formats with two decimals, so prefix "Time ", postfix "s" and a getter returning
				// 3.14159 give "Time 3.14s".
				m_text_mesh.text = m_string.Replace(TextInfoBase.TOKEN_STR, m_get_float_delegate().ToString("0.00"));
			}
		}
	}
	
	public class TextInfoInt : TextInfoBase
	{
		private GameBase.GetIntDelegate m_get_int_delegate = null;
		
		public TextInfoInt(TextMesh text_mesh, string prefix, string postfix, GameBase.GetIntDelegate get_int_delegate)
		{
			init(text_mesh, prefix + TOKEN_STR + postfix);
			m_get_int_delegate = get_int_delegate;
		}
		
		public override void update_text_mesh()
		{
			if ((m_text_mesh != null) && (m_get_int_delegate != null))
			{
				m_text_mesh.text = m_string.Replace(TextInfoBase.TOKEN_STR, m_get_int_delegate().ToString());
			}
		}
	}
	
	public class TextInfoString : TextInfoBase
	{
		private GameBase.GetStringDelegate m_get_string_delegate = null;
		
		public TextInfoString(TextMesh text_mesh, string prefix, string postfix, GameBase.GetStringDelegate get_string_delegate)
		{
			init(text_mesh, prefix + TOKEN_STR + postfix);
			m_get_string_delegate = get_string_delegate;
		}
		
		public override void update_text_mesh()
		{
			if ((m_text_mesh != null) && (m_get_string_delegate != null))
			{
				m_text_mesh.text = m_string.Replace(TextInfoBase.TOKEN_STR, m_get_string_delegate());
			}
		}
	}
	
	public abstract class TextInfoBase
	{
		/// <summary>
		/// Any copy of this marker inside the prefix or postfix is replaced as well, because
		/// Replace swaps every occurrence.
		/// </summary>
		public const string TOKEN_STR = "#TOKEN"; 
		
		protected TextMesh m_text_mesh = null;
		protected string m_string = null;
		
		protected void init(TextMesh text_mesh, string str_data)
		{
			m_text_mesh = text_mesh;
			m_string = str_data;
		}
		
		protected void update_text_mesh(TextMesh text_mesh)
		{
			m_text_mesh = text_mesh;
		}
		
		public abstract void update_text_mesh();
	}
}
