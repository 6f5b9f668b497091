using UnityEngine;

/// <summary>
/// Delete drag target.
/// </summary>
/// <description>
/// This is the thing that gets dropped on. If a DragDropDragged touches this,
/// it deletes itself.
/// </description>
public class DeleteDragTarget : MonoBehaviour {
    /// <summary>
    /// A delete zone the dragged item is dropped on; the screen rect is read once in Start.
    /// </summary>
    private Rect rect;

    public void Start () {
        rect = base.guiTexture.GetScreenRect ();
    }

    public void Update () {
        // Outside free deployment, a held touch inside the rect is tested by hand and calls
        // OnMouseOver.
        if (Globals.Instance.deployment != Globals.DeploymentType.FreeDeployment) {
            if (Input.GetMouseButton (0)) {
                if (Input.mousePosition.x >= rect.xMin && Input.mousePosition.y >= rect.yMin &&
                        Input.mousePosition.x <= rect.xMax && Input.mousePosition.y <= rect.yMax) {
                    OnMouseOver ();
                }
            }
        }
    }

    public void OnMouseOver () {
        DefenseModeGlobals.Instance.PrepareGUI.HandleDeleteDragTarget ();
    }
}
