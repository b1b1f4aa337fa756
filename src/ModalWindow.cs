/*
 * Runs an NGUI modal window: the title label gets TitleText on Start, on display, and on the next
 * Update after repositionNow is set. setDimPosition turns a screen-space rectangle into a world
 * position through the camera for layer 11. It then resizes the object to that rectangle, either
 * at once or by an iTween scale-up from a slightly smaller size. getAspectRatioDimensions gives a
 * size that fits within maximum bounds. close unregisters the window's id with ModalManager before
 * destroying its GameObject.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("NGUI/UI/ModalWindow")]
public class ModalWindow : MonoBehaviour {

    public UISprite BodyBackground;
    [HideInInspector]
    public UISprite HeaderBackground;
    public UISprite CloseButton;
    public UILabel title;
    public GameObject topCreditsCont;
    [HideInInspector]
    public GameObject content;
    private Bounds boxBounds;

    public string TitleText;
    public bool showCreditsLabel;
    [HideInInspector]
    public float marginX;
    [HideInInspector]
    public float marginY;
    [HideInInspector]
    public float computedMarginX;
    [HideInInspector]
    public float computedMarginY;
    [HideInInspector]
    public float computedPadding;
    [HideInInspector]
    public float computedHeaderHeight;
    [HideInInspector]
    public float width;
    [HideInInspector]
    public float height;

    public string id = string.Empty;

    [HideInInspector]
    public float scaleAnimationRatio = 0.05f;
    [HideInInspector]
    public float scaleAnimationTime = 0.5f;
    [HideInInspector]
    public float relativeToWidthPadding = 0.01f;
    [HideInInspector]
    public float headerHeight = 0.06f;
    [HideInInspector]
    public float baseZindex = -1f;

    private Rect mRect;

    public UIRoot mRoot;

    public bool repositionNow;

    public void init() {
        title.text = TitleText;
    }

    public void setDimPosition(GameObject obj, Vector2 dimensions, Vector3 position, Bounds boxBounds,
                               bool scaleAnimation = false) {
        // The incoming position is taken as the rectangle's lower-left corner in pixels, and
        // adding half its size plus the margin gives its centre: x 100, width 200, margin 10 gives
        // 210.
        position.x = position.x + dimensions.x * 0.5f + computedMarginX;
        position.y = position.y + dimensions.y * 0.5f + computedMarginY;
        Vector3 truePosition = NGUITools.FindCameraForLayer(11).ScreenToWorldPoint(position);
        obj.transform.position = truePosition;

        // Apply sizer
        Vector3 truescale = obj.transform.localScale;
        // The new scale is the current scale times the target pixel size over boxBounds, so the
        // bounds come to span the rectangle: scale 1, width 200, adjustment 1, bounds 50 gives 4.
        truescale.x = truescale.x * (dimensions.x * mRoot.pixelSizeAdjustment) / boxBounds.size.x;
        truescale.y = truescale.y * (dimensions.y * mRoot.pixelSizeAdjustment) / boxBounds.size.y;

        if (!scaleAnimation) {
            obj.transform.localScale = truescale;
        }
        else {
            Vector3 scaledRatio = new Vector3();

            // With ratio 0.05 the object starts at 95% of the target, and iTween grows it to
            // truescale over scaleAnimationTime.
            scaledRatio.x = truescale.x * (1f - scaleAnimationRatio);
            scaledRatio.y = truescale.y * (1f - scaleAnimationRatio);

            obj.transform.localScale = scaledRatio;

            Hashtable ht = new Hashtable();

            ht.Add("scale", truescale);
            ht.Add("time", scaleAnimationTime);
            
            iTween.ScaleTo(obj, ht);
        }
    }

    public Vector2 getAspectRatioDimensions(float maxWidth, float maxHeight, float aspectRatio) {
        Vector2 temp = new Vector2();

        temp.x = maxWidth;
        // Width is tried first: max 800x400 at 16:9 gives 800x450, too tall, so height becomes 400
        // and width about 711.
        temp.y = temp.x / aspectRatio;

        if (temp.y > maxHeight) {
            temp.y = maxHeight;
            temp.x = temp.y * aspectRatio;
        }

        return temp;
    }

    public void display(GameObject contentObject) {
        this.gameObject.SetActive(true);
        init();
    }

    public void reveal() {
        this.gameObject.SetActive(true);
    }

    public void hide() {
        this.gameObject.SetActive(false);
    }

    public void close() {
        ModalManager.getInstance().unregisterModal(id);

        // Destroy().
        if (gameObject != null) {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public void showCloseButton(bool v) {
        CloseButton.gameObject.SetActive(v);
    }

    private void Start() {
        init();
    }

    private void Update() {
        if (repositionNow) {
            init();
            // The flag is cleared after init, so each request refreshes the title once.
            repositionNow = false;
        }
    }

}
