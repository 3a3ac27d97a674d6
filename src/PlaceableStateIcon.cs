/*
 * Shows the icon texture for a placeable state definition and opens a view overlay for it when
 * clicked. Init stores the definition and mode, multiplies the icon's scale, and loads the texture
 * through Refresh.
 */
using Client.Data;
using Client.Data.Codex;

public class PlaceableStateIcon : UnityEngine.MonoBehaviour
{
    public InputElement inputElement;

    public GeekSprite background;
    public UnityEngine.MeshRenderer itemIcon;

    public int id { get; private set; }
    public PlaceableStateDef placeableStateDef { get; private set; }
    public PlaceableStateIcon.Mode mode { get; private set; }

    public enum Mode
    {
        VIEW,
        PLACE
    }

    void OnEnable()
    {
        inputElement.inputAction += HandleinputAction;
    }

    void OnDisable()
    {
        inputElement.inputAction -= HandleinputAction;
    }

    void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        // Only a release counted as a click on this icon's own element, with a definition set,
        // opens the overlay.
        if (action == InputElement.InputAction.Release && input.IsConsideredClick() && element == inputElement)
        {
            if (placeableStateDef != null)
            {
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<PlaceableStateDefMenu>(new PlaceableStateDefMenuParams()
               { placeableStateDef = placeableStateDef, mode = PlaceableStateDefMenu.Mode.VIEW });
            }
        }
    }

    public void Init(PlaceableStateDef placeableStateDef, PlaceableStateIcon.Mode mode)
    {
        Init(placeableStateDef, mode, 1f);
    }

    public void Init(PlaceableStateDef placeableStateDef, PlaceableStateIcon.Mode mode, float scale)
    {
        this.placeableStateDef = placeableStateDef;
        this.mode = mode;
        // Scale compounds with the icon's current scale, so each Init call multiplies it again.
        itemIcon.transform.localScale *= scale;
        Refresh();
    }

    public void Refresh()
    {
        // Refresh reads placeableStateDef without a null check, so Init needs a non-null
        // definition.
        itemIcon.material.mainTexture = UnityEngine.Resources.Load(Client.Data.Codex.PlaceableInfo.GetIconSprite(placeableStateDef.placeableType)) as UnityEngine.Texture2D;
    }
}
