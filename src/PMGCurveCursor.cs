/*
 * While cursorEnabled is set, each frame measures the screen distance between the mouse and this
 * cursor and turns it into an accuracy sample for the parent curve step. Start picks one of two
 * modes depending on whether the accuracy object has a UISprite: scale-based for plain objects, or
 * width/height-based for NGUI sprites. dim is the distance beyond which a frame scores zero.
 */
using UnityEngine;

public class PMGCurveCursor : MonoBehaviour {

	private Camera camera;
	
	public GameObject accuracyCursor;
	private UISprite _accuracyCursor;
	
	private float dim;
	private Vector3 initialScale;
	
	public bool cursorEnabled=false;
	public aPMGStep parent;

	private int distanzaCustom = 3;
	private float indiceDiDifficolta=0.5f;

	private float lastTimeUpdate=0;

	// Use this for initialization
	void Start () {
		camera = NGUITools.FindCameraForLayer(11);
		_accuracyCursor = accuracyCursor.GetComponent<UISprite>();
		if (_accuracyCursor == null) {
			//non è UISprite
			dim = accuracyCursor.transform.localScale.x;
			initialScale = accuracyCursor.transform.localScale;
		} else {
			//è un UISprite
			dim = this.GetComponent<UISprite>().width;
		}
	}

	Vector2 cursorScale;
	float diff = 0;

	// Update is called once per frame
	void Update () {
		if (cursorEnabled == false)
			return;
			
		if (_accuracyCursor == null) {
			//non è UISprite
			diff = Vector2.Distance(Input.mousePosition, camera.WorldToScreenPoint(this.transform.position));
			// Beyond dim pixels the marker hides and the frame scores 0, which still counts 100
			// toward the parent's maxScore.
			if (diff > dim) {
				accuracyCursor.gameObject.SetActive (false);
				NoNGUIPMGCurve curve=(NoNGUIPMGCurve)parent;
				curve.addScore (0);
			} else {
				if (accuracyCursor.gameObject.activeSelf == false) {
					accuracyCursor.gameObject.SetActive (true);
				}
				// Sample = (dim - trunc(diff*0.5)) / dim * 100. For example, dim 40 and diff 20
				// give (40-10)/40*100 = 75, and the marker shrinks to 75% of its initial scale.
				accuracyCursor.transform.localScale = initialScale * ((dim - (int)(diff * indiceDiDifficolta)) / dim);
				NoNGUIPMGCurve curve=(NoNGUIPMGCurve)parent;
				curve.addScore ((dim - (int)(diff * indiceDiDifficolta)) / dim * 100);
			}
			if (diff <= dim) {
				accuracyCursor.gameObject.transform.position = this.transform.position;
			}
		} else {
			//è un UISprite
			cursorScale = new Vector2(GetComponent<UISprite>().width, GetComponent<UISprite>().height);
			diff = Vector2.Distance(Input.mousePosition,camera.WorldToScreenPoint( this.transform.position));
			if (diff > dim) {
				accuracyCursor.gameObject.SetActive (false);
				PMGCurve curve=(PMGCurve)parent;
				curve.addScore (0);
			} else {
				if (accuracyCursor.activeSelf == false) {
						accuracyCursor.SetActive (true);
					}
					
					
					// In this mode the marker grows instead, by 1.5 pixels per pixel of distance,
					// while the score uses the same formula.
					_accuracyCursor.width = (int)(dim + diff * 1.5);
					_accuracyCursor.height = (int)(dim + diff * 1.5);
					PMGCurve curve=(PMGCurve)parent;
					curve.addScore ((dim - (int)(diff * indiceDiDifficolta)) / dim * 100);
			}
			if (diff <= dim) {
				accuracyCursor.transform.position = this.transform.position;
			}
			
		}
	}
}
