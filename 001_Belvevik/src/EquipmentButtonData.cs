/*
 * Carries the display state for one equipment button: visibility, level, atlas, research progress,
 * lock, selection and equip flags, tint timing and click callback.
 */
using Belvevik.Kotr.Model;

public struct EquipmentButtonData
{
    public bool visible;
    public int level;
    public UIAtlas equipmentAtlas;
    public Equipment equipment;
    public float researchProgress;
    public bool researching;
    public bool unlocked;
    public bool selected;
    public bool upgradeable;
    public bool highlightLocked;
    public UIEventListener.VoidDelegate onClick;
    public bool doTint;
    public float tintDelay;
    public bool isEquippable;
    public bool equipped;
}
