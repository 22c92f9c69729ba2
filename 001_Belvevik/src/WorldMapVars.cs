/*
 * Exposes static layout offsets and colours of the tower, kingdom and shrine tile classes as
 * inspector fields, making them editable while playing. Start copies the current static values
 * into the fields, and Update writes the fields back every frame, so inspector edits reach the
 * static values those classes share. Because Start runs before the first Update, the statics keep
 * their values until the inspector changes them.
 */
using UnityEngine;

public class WorldMapVars : MonoBehaviour
{
	/// <summary>
	/// The Shrine* sigil fields map to DigitTowerTile.SigilOffset, SigilOffsetR and SigilOffsetB,
	/// not to DigitShrineTile; ShrineShadowOffset is the only field here mapped to DigitShrineTile.
	/// </summary>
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

	/// <summary>
	/// Colours follow the same copy-in and write-back cycle as the offsets, all mapped to
	/// DigitTowerTile.
	/// </summary>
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
	/// Seeding the fields from the statics first means the write-back in Update starts from the
	/// current values instead of Vector3 and Color defaults.
	/// </summary>
	void Start() {
		ShrineSigilOffset = DigitTowerTile.SigilOffset;
		ShrineSigilOffsetR = DigitTowerTile.SigilOffsetR;
		ShrineSigilOffsetB = DigitTowerTile.SigilOffsetB;
		SigilGlow = DigitKingdomTile.SigilGlow;
		ShrineShadowOffset = DigitShrineTile.ShrineShadowOffset;
		MainTowerShadowOffset = DigitTowerTile.MainTowerShadowOffset;
		TowerPositions = DigitTowerTile.TowerPositions;
		SmallTowerShadowOffset = DigitTowerTile.SmallTowerShadowOffset;
		MainTowerPosition = DigitTowerTile.MainTowerPosition;
		FireParticleOffset = DigitTowerTile.FireParticleOffset;
		FlareOffset = DigitTowerTile.FlareOffset;
		MainTowerOffset = DigitTowerTile.MainTowerOffset;
		MainFireAOffset = DigitTowerTile.MainFireAOffset;
		MainFireBOffset = DigitTowerTile.MainFireBOffset;
		MainFireCOffset = DigitTowerTile.MainFireCOffset;
		MainFireSettings = DigitTowerTile.MainFireSettings;
		AllianceColor = DigitTowerTile.AllianceColor;;
		OwnColor = DigitTowerTile.OwnColor;
		OtherAllianceColor = DigitTowerTile.OtherAllianceColor;
		Door2Offset = DigitTowerTile.Door2Offset;
		Door3Offset = DigitTowerTile.Door3Offset;
		Chain0Offset = DigitTowerTile.Chain0Offset;
		Chain1Offset = DigitTowerTile.Chain1Offset;
		Chain2Offset = DigitTowerTile.Chain2Offset;
		Chain3Offset = DigitTowerTile.Chain3Offset;
		ChainHoles0Offset = DigitTowerTile.ChainHoles0Offset;
		ChainHoles1Offset = DigitTowerTile.ChainHoles1Offset;
		GateOffset = DigitTowerTile.GateOffset;
	}

	/// <summary>
	/// Runs every frame while this component is active, so any value assigned to these statics
	/// elsewhere is replaced by the inspector value on the next frame. Each assignment is
	/// independent, so their order does not matter.
	/// </summary>
	void Update() {
		DigitTowerTile.SigilOffset = ShrineSigilOffset;
		DigitTowerTile.SigilOffsetR = ShrineSigilOffsetR;
		DigitTowerTile.SigilOffsetB = ShrineSigilOffsetB;
		DigitKingdomTile.SigilGlow = SigilGlow;
		DigitShrineTile.ShrineShadowOffset = ShrineShadowOffset;
		DigitTowerTile.MainTowerShadowOffset = MainTowerShadowOffset;
		DigitTowerTile.TowerPositions = TowerPositions;
		DigitTowerTile.SmallTowerShadowOffset = SmallTowerShadowOffset;
		DigitTowerTile.MainTowerPosition = MainTowerPosition;
		DigitTowerTile.FireParticleOffset = FireParticleOffset;
		DigitTowerTile.FlareOffset = FlareOffset;
		DigitTowerTile.MainTowerOffset = MainTowerOffset;
		DigitTowerTile.MainFireAOffset = MainFireAOffset;
		DigitTowerTile.MainFireBOffset = MainFireBOffset;
		DigitTowerTile.MainFireCOffset = MainFireCOffset;
		DigitTowerTile.MainFireSettings = MainFireSettings;
		DigitTowerTile.AllianceColor = AllianceColor;
		DigitTowerTile.OwnColor = OwnColor;
		DigitTowerTile.OtherAllianceColor = OtherAllianceColor;
		DigitTowerTile.Door2Offset = Door2Offset;
		DigitTowerTile.Door3Offset = Door3Offset;
		DigitTowerTile.Chain2Offset = Chain2Offset;
		DigitTowerTile.Chain3Offset = Chain3Offset;
		DigitTowerTile.Chain0Offset = Chain0Offset;
		DigitTowerTile.Chain1Offset = Chain1Offset;
		DigitTowerTile.ChainHoles1Offset = ChainHoles1Offset;
		DigitTowerTile.ChainHoles0Offset = ChainHoles0Offset;
		DigitTowerTile.GateOffset = GateOffset;
	}

}
