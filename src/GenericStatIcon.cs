/*
 * Shows one stat as an icon and a text label, and opens a GenericStatInfoMenu overlay for that
 * stat when the icon is pressed as a click. Init stores the stat, loads its icon texture from
 * Resources and calls Refresh with no comparison stat. Callers that compare levels call Refresh
 * again with the current and next stat. The click handler is attached only while the component is
 * enabled, and it reads the stat that Init stored.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class GenericStatIcon : MonoBehaviour
{
    public InputElement inputElement;

    public GeekSprite geekSprite;

    public MeshRenderer itemIcon;
    /// <summary>
    /// Set by Init, including to null; read by the click handler and by the extra-value suffix in
    /// Refresh.
    /// </summary>
    public GenericStat stat;

    /// <summary>
    /// Optional: Refresh does nothing when it is not assigned.
    /// </summary>
    public tk2dTextMesh descriptionLabel;

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps one handler attached per enable,
        // so a disabled icon ignores input and re-enabling does not attach it twice.
        inputElement.inputAction += HandleinputAction;
    }

    private void OnDisable()
    {
        inputElement.inputAction -= HandleinputAction;
    }

    /// <summary>
    /// Opens the info overlay only for a DOWN action that the input counts as a click and that came
    /// from this icon's own element; the stored stat is passed even when it is null.
    /// </summary>
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            if (input.IsConsideredClick())
            {
                if (element ==inputElement)
                {
                    WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<GenericStatInfoMenu>(new GenericStatInfoMenuParams
                    {
                        stat = stat,
                    });

                }
            }
        }
    }

    public void Init(GenericStat stat)
    {
        // The field is set before the null check, so Init(null) clears the stored stat but leaves
        // the icon texture and label as they were.
        this.stat = stat;

        if (stat == null)
        {
            return;
        }

        // Resources.Load yields null when no asset exists at stats/ plus the sprite name, and the
        // as cast yields null for a non-texture asset; either way the icon_unknown texture is used
        // instead.
        string spriteName1 = GenericStat.GetIconSprite(stat.type);
        itemIcon.material.mainTexture = (Resources.Load("stats/" + spriteName1) as Texture2D);
        if (itemIcon.material.mainTexture == null)
        {
            itemIcon.material.mainTexture = (Resources.Load("icon_unknown") as Texture2D);
        }


        // Draws the label with no comparison stat, so only the current amount is shown.
        Refresh(stat, null);

    }

    /// <summary>
    /// Writes the label for stat1's type: when stat2 is given, its amount is shown, followed by the
    /// difference from stat1 when the two differ. For example, Health with stat1 100 and stat2 120
    /// gives Hit Points: 120 (+20), and with stat2 null it gives Hit Points: 100. Types without a
    /// case leave the label text unchanged before the suffix step.
    /// </summary>
    public void Refresh(GenericStat stat1, GenericStat stat2)
    {
        if (descriptionLabel == null)
        {
            return;
        }

        switch (stat1.type)
        {
            case GenericStat.Type.Health:
                {
                    descriptionLabel.text = "Hit Points: " +( (stat2 != null) ? stat2.amount1 : stat1.amount1) + ((stat2 != null && stat2.amount1 != stat1.amount1) ? (" (+" + (stat2.amount1-stat1.amount1) + ")") : string.Empty);
                }
                break;
            case GenericStat.Type.Armour:
                {
                    descriptionLabel.text = "Armour: " + ((stat2 != null) ? stat2.amount1 : stat1.amount1) + ((stat2 != null && stat2.amount1 != stat1.amount1) ? (" (+" + (stat2.amount1 - stat1.amount1) + ")") : string.Empty);
                }
                break;
            case GenericStat.Type.UnitGen:
                {
                    descriptionLabel.text = "Troop Capacity: " + ((stat2 != null) ? stat2.amount1 : stat1.amount1) + ((stat2 != null && stat2.amount1 != stat1.amount1) ? (" (+" + (stat2.amount1 - stat1.amount1) + ")") : string.Empty);
                }
                break;
            case GenericStat.Type.UnitNest:
                {
                    descriptionLabel.text = "Troop Stations: " + ((stat2 != null) ? stat2.amount1 : stat1.amount1) + ((stat2 != null && stat2.amount1 != stat1.amount1) ? (" (+" + (stat2.amount1 - stat1.amount1) + ")") : string.Empty);
                }
                break;
            case GenericStat.Type.AttackDamage:
                {
                    descriptionLabel.text = "Attack Damage: " + ((stat2 != null) ? stat2.amount1 : stat1.amount1) + ((stat2 != null && stat2.amount1 != stat1.amount1) ? (" (+" + (stat2.amount1 - stat1.amount1) + ")") : string.Empty);
                }
                break;
            case GenericStat.Type.AttackRate:
                {
                    descriptionLabel.text = "Attack Speed: " + ((stat2 != null) ? stat2.amount1 : stat1.amount1) + ((stat2 != null && stat2.amount1 != stat1.amount1) ? (" (+" + (stat2.amount1 - stat1.amount1) + ")") : string.Empty);
                }
                break;
            case GenericStat.Type.AttackRange:
                {
                    descriptionLabel.text = "Attack Range: " + ((stat2 != null) ? stat2.amount1 : stat1.amount1) + ((stat2 != null && stat2.amount1 != stat1.amount1) ? (" (+" + (stat2.amount1 - stat1.amount1) + ")") : string.Empty);
                }
                break;
            case GenericStat.Type.BoostSlots:
                {
                    descriptionLabel.text = "Boost Slots: " + ((stat2 != null) ? stat2.amount1 : stat1.amount1) + ((stat2 != null && stat2.amount1 != stat1.amount1) ? (" (+" + (stat2.amount1 - stat1.amount1) + ")") : string.Empty);
                }
                break;
            case GenericStat.Type.CounterDamage:
                {
                    descriptionLabel.text = "Counter Damage: " + ((stat2 != null) ? stat2.amount1 : stat1.amount1) + ((stat2 != null && stat2.amount1 != stat1.amount1) ? (" (+" + (stat2.amount1 - stat1.amount1) + ")") : string.Empty);
                }
                break;
            case GenericStat.Type.ProximityBonus:
                {
                    // Amounts are fractions shown as whole percents, truncated by the int cast:
                    // stat1 0.5 and stat2 0.75 give Proximity Boost: 75% (+25%), and with no stat2
                    // it gives 50%.
                    descriptionLabel.text = "Proximity Boost: " + ((stat2 != null) ? (int)(stat2.amount1 * 100f) : (int)(stat1.amount1 * 100f)) + ((stat2 != null && stat2.amount1 != stat1.amount1) ? ("% (+" + (int)((stat2.amount1 - stat1.amount1) * 100f) + "%)") : "%");
                }
                break;
            case GenericStat.Type.Weapon:
                {

                    // Only amounts above 100 are looked up as item ids in CodexItems; otherwise
                    // the label is left as it was. When stat2 resolves to a weapon it replaces
                    // stat1's, so the label names that weapon and its damage without showing a
                    // difference.
                    if (stat1.amount1 > 100)
                    {
                        WeaponInfo weaponInfo = CodexItems.instance.GetItem((int)stat1.amount1) as WeaponInfo;
                        WeaponInfo weaponInfo2 = null;
                        if (stat2 != null)
                        {
                            weaponInfo2 = CodexItems.instance.GetItem((int)stat2.amount1) as WeaponInfo;
                        }

                        WeaponInfo weaponInfo1 = weaponInfo;
                        if (weaponInfo2 != null)
                        {
                            weaponInfo1 = weaponInfo2;
                        }

                        switch (weaponInfo1.weaponType)
                        {
                            case WeaponInfo.Type.Sword:
                                descriptionLabel.text = weaponInfo1.name + ": " + (weaponInfo1 as SwordInfo).damage.ToString() + " Damage";
                                break;
                            case WeaponInfo.Type.Bow:
                                // A bow's damage comes from the arrow it references, which is
                                // looked up separately in CodexItems.
                                descriptionLabel.text =  weaponInfo1.name + ": " + CodexItems.instance.GetArrow((weaponInfo1 as BowInfo).arrow).damage.ToString() + " Damage";
                                break;
                            case WeaponInfo.Type.Staff:
                                descriptionLabel.text = weaponInfo1.name + ": " + (weaponInfo1 as StaffInfo).rangeDamage.ToString() + " Damage";
                                break;
                            case WeaponInfo.Type.Hammer:
                                descriptionLabel.text =weaponInfo1.name + ": " + (weaponInfo1 as HammerInfo).damage.ToString() + " Damage";
                                break;

                        }
                        
                    }
                }
                break;
        }

        // Reads the field set by Init rather than stat1. Any extra above -999 is appended with its
        // sign, so 5 gives (+5) and -3 gives (-3); at -999 or below no suffix is added.
        if (stat.extra > -999)
        {
            descriptionLabel.text += (" (" + (stat.extra > 0 ? "+" : "-") + Mathf.Abs(stat.extra) + ")");
        }
        // Commit applies the changed text to the tk2d mesh; without it the edits would not show.
        descriptionLabel.Commit();

    }

}
