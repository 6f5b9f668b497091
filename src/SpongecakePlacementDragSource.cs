using UnityEngine;

/// <summary>
/// Inventory button that hands a new cake, or this object, to the prepare GUI for dragging.
/// </summary>
public class SpongecakePlacementDragSource : MonoBehaviour {

    public GameObject spongecakeToInstantiate;

    private Rect rect;

    private bool isFirstUpdate = true;

    public void Start () {
    }

    public void Update () {
        if (isFirstUpdate)
        {
            // The screen rect is read once on the first Update, so later layout changes are not
            // seen.
            rect = guiTexture.GetScreenRect();
            isFirstUpdate = false;
        }

        // On non-desktop builds, a click is tested against the rect here. Desktop builds rely on
        // the engine calling OnMouseDown.
        if (Globals.Instance.deployment != Globals.DeploymentType.DesktopDeployment && Input.GetMouseButtonDown(0))
        {
            if (Input.mousePosition.x >= rect.xMin && Input.mousePosition.y >= rect.yMin && Input.mousePosition.x <= rect.xMax && Input.mousePosition.y <= rect.yMax)
            {
                OnMouseDown();
            }
        }
    }

    public void OnMouseDown() {
        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare && Globals.Instance.NumSpongecakesToPlace > 0)
        {
            //By default, spongecake is null
            GameObject spongecake = null;

            //check if an object has been set in inspector
            if (spongecakeToInstantiate != null)
            {
                // instantiate the spongecake so it is in effect dragging
                spongecake = (GameObject)GameObject.Instantiate(spongecakeToInstantiate);
                // Far out of view. The -1000 x marks the cake as never placed until its first
                // drop.
                spongecake.transform.position = new Vector3(-1000.0f, -1000.0f, -1000.0f);
            }
            else  //if nothing has been set in inspector, use gameobject (the current object)
            {
                spongecake = gameObject;
            }



            DefenseModeGlobals.Instance.PrepareGUI.BeginSpongecakePlacement(spongecake);
        }
    }
}
