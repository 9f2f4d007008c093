/*
 * Pairs a new world object with a UI image that follows it on screen. Create spawns the object and
 * PrepareIcon clones a RawImage under the game GUI. UpdatePosition projects a point one unit above
 * the object into screen space, and LateUpdate moves the image there. CleanUp destroys both.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractiveIcon : MonoBehaviour
{
    public RawImage IconImage;
    public Vector3 IconPosition;

    public static T Create<T>(Vector3 position) where T : InteractiveIcon
    {
        GameObject gameObject = new GameObject();
        T icon = gameObject.AddComponent<T>();
        gameObject.transform.position = position;
        return icon;
    }

    public void PrepareIcon(RawImage source, Texture texture)
    {
        IconImage = Instantiate(source) as RawImage;
        IconImage.texture = texture;
        IconImage.transform.SetParent(GameLogic.Current.GameGUI.transform, false);
        // Making it the first sibling draws it behind the other GUI elements.
        IconImage.transform.SetAsFirstSibling();
    }

    public void UpdatePosition()
    {
        IconPosition = RectTransformUtility.WorldToScreenPoint(GameLogic.Current.Camera, transform.position + Vector3.up);
    }

    public virtual void OnClick()
    {
    }

    private void LateUpdate()
    {
        // The image stays where it is until UpdatePosition is called again.
        IconImage.transform.position = IconPosition;
    }

    public void CleanUp()
    {
        Destroy(IconImage.gameObject);
        Destroy(gameObject);
    }
}
