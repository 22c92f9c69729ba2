using UnityEngine;

/// <summary>
/// Exposes the tower, shrine and kingdom tile static layout values in the Inspector for live
/// tuning.
/// </summary>
public class WorldMapVars : MonoBehaviour
{
	public Vector3 ShrineSigilOffset;
	public Vector3 ShrineSigilOffsetR;
	public Vector3 ShrineSigilOffsetB;
	public Vector3 SigilGlow;
	public Vector3 ShrineShadowOffset;
	public Vector3 MainTowerShadowOffset;
	public Vector3 TowerPositions;
	public Vector3 SmallTowerShadowOffset;
	public Vector3 MainTowerPosition;
	public Vector3 FireParticleOffset;
	public Vector3 FlareOffset;
	public Vector3 MainTowerOffset;
	public Vector3 MainFireAOffset;
	public Vector3 MainFireBOffset;
	public Vector3 MainFireCOffset;
	public Vector3 MainFireSettings;

	public Color AllianceColor;
	public Color OwnColor;
	public Color OtherAllianceColor;

	public Vector3 Door2Offset;
	public Vector3 Door3Offset;
	public Vector3 Chain0Offset;
	public Vector3 Chain1Offset;
	public Vector3 Chain2Offset;
	public Vector3 Chain3Offset;
	public Vector3 ChainHoles0Offset;
	public Vector3 ChainHoles1Offset;
	public Vector3 GateOffset;

	/// <summary>
	/// Seeds the Inspector fields from current static values so the first Update writes back no
	/// change.
	/// </summary>
	void Start() {
		ShrineSigilOffset = BelvevikTowerTile.SigilOffset;
		ShrineSigilOffsetR = BelvevikTowerTile.SigilOffsetR;
		ShrineSigilOffsetB = BelvevikTowerTile.SigilOffsetB;
		SigilGlow = BelvevikKingdomTile.SigilGlow;
		ShrineShadowOffset = BelvevikShrineTile.ShrineShadowOffset;
		MainTowerShadowOffset = BelvevikTowerTile.MainTowerShadowOffset;
		TowerPositions = BelvevikTowerTile.TowerPositions;
		SmallTowerShadowOffset = BelvevikTowerTile.SmallTowerShadowOffset;
		MainTowerPosition = BelvevikTowerTile.MainTowerPosition;
		FireParticleOffset = BelvevikTowerTile.FireParticleOffset;
		FlareOffset = BelvevikTowerTile.FlareOffset;
		MainTowerOffset = BelvevikTowerTile.MainTowerOffset;
		MainFireAOffset = BelvevikTowerTile.MainFireAOffset;
		MainFireBOffset = BelvevikTowerTile.MainFireBOffset;
		MainFireCOffset = BelvevikTowerTile.MainFireCOffset;
		MainFireSettings = BelvevikTowerTile.MainFireSettings;
		AllianceColor = BelvevikTowerTile.AllianceColor;;
		OwnColor = BelvevikTowerTile.OwnColor;
		OtherAllianceColor = BelvevikTowerTile.OtherAllianceColor;
		Door2Offset = BelvevikTowerTile.Door2Offset;
		Door3Offset = BelvevikTowerTile.Door3Offset;
		Chain0Offset = BelvevikTowerTile.Chain0Offset;
		Chain1Offset = BelvevikTowerTile.Chain1Offset;
		Chain2Offset = BelvevikTowerTile.Chain2Offset;
		Chain3Offset = BelvevikTowerTile.Chain3Offset;
		ChainHoles0Offset = BelvevikTowerTile.ChainHoles0Offset;
		ChainHoles1Offset = BelvevikTowerTile.ChainHoles1Offset;
		GateOffset = BelvevikTowerTile.GateOffset;
	}

	/// <summary>
	/// Pushes Inspector values back into the statics every frame, overriding any other writer while
	/// this is active.
	/// </summary>
	void Update() {
		BelvevikTowerTile.SigilOffset = ShrineSigilOffset;
		BelvevikTowerTile.SigilOffsetR = ShrineSigilOffsetR;
		BelvevikTowerTile.SigilOffsetB = ShrineSigilOffsetB;
		BelvevikKingdomTile.SigilGlow = SigilGlow;
		BelvevikShrineTile.ShrineShadowOffset = ShrineShadowOffset;
		BelvevikTowerTile.MainTowerShadowOffset = MainTowerShadowOffset;
		BelvevikTowerTile.TowerPositions = TowerPositions;
		BelvevikTowerTile.SmallTowerShadowOffset = SmallTowerShadowOffset;
		BelvevikTowerTile.MainTowerPosition = MainTowerPosition;
		BelvevikTowerTile.FireParticleOffset = FireParticleOffset;
		BelvevikTowerTile.FlareOffset = FlareOffset;
		BelvevikTowerTile.MainTowerOffset = MainTowerOffset;
		BelvevikTowerTile.MainFireAOffset = MainFireAOffset;
		BelvevikTowerTile.MainFireBOffset = MainFireBOffset;
		BelvevikTowerTile.MainFireCOffset = MainFireCOffset;
		BelvevikTowerTile.MainFireSettings = MainFireSettings;
		BelvevikTowerTile.AllianceColor = AllianceColor;
		BelvevikTowerTile.OwnColor = OwnColor;
		BelvevikTowerTile.OtherAllianceColor = OtherAllianceColor;
		BelvevikTowerTile.Door2Offset = Door2Offset;
		BelvevikTowerTile.Door3Offset = Door3Offset;
		BelvevikTowerTile.Chain2Offset = Chain2Offset;
		BelvevikTowerTile.Chain3Offset = Chain3Offset;
		BelvevikTowerTile.Chain0Offset = Chain0Offset;
		BelvevikTowerTile.Chain1Offset = Chain1Offset;
		BelvevikTowerTile.ChainHoles1Offset = ChainHoles1Offset;
		BelvevikTowerTile.ChainHoles0Offset = ChainHoles0Offset;
		BelvevikTowerTile.GateOffset = GateOffset;
	}

}
