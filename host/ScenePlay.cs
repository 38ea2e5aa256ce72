using UnityEngine;

/// <summary>
/// What playing a ball needs beyond the board: the slimes' sprites and the multiplier peg.
/// </summary>
public static class ScenePlay
{
	/// <summary>
	/// The multiplier peg: a special peg from the first level that adds to the multiplier.
	/// </summary>
	public static void build()
	{
		PeggleSpecialBase peg;
		using (EngineLoop.asset_scope())
		{
			peg = Scenes.add<PeggleSpecialBase>(Scenes.obj("MultiplierPeg"));
			Scenes.add<MeshRenderer>(peg.gameObject);
			Scenes.add<SphereCollider>(peg.gameObject).radius = 0.3f;
		}
		Scenes.set(peg, "m_multiplier_addition", 0.5f);
		Scenes.set(peg, "m_score_value", 0);
		Scenes.set(peg, "m_level_unlocked", 1);
		Scenes.entry(Object.FindObjectOfType<PeggleManager>(), "m_peggle_prefabs", "peggle_prefab", peg, "peggle_type", PeggleManager.SpecialPeggleTypes.MULTIPLIER);
	}

	/// <summary>
	/// Makes a bucket item a slime of the given miss type, with its own sprite and the blob it
	/// throws at the score or multiplier (an asset, as the item is; it flies under the popups' message
	/// parent, which hides its children through their renderers).
	/// </summary>
	public static void slime(ItemBase item, string miss_type)
	{
		BonusItemMiss miss = Scenes.add<BonusItemMiss>(item.gameObject);
		Scenes.set(miss, "m_miss_type", miss_type);
		Scenes.set(miss, "m_miss_sprite", Scenes.add<PackedSprite>(Scenes.obj("SlimeSprite", item.gameObject)));
		Scenes.set(miss, "m_slime_prefab", Scenes.add<PackedSprite>(Scenes.add<MeshRenderer>(Scenes.obj("SlimeBlob")).gameObject));
	}
}
