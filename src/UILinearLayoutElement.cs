using UnityEngine;

/// <summary>
/// Component for the UILinearLayout GameObject holder to set if needed some animations
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/LinearLayoutElement")]
public class UILinearLayoutElement : MonoBehaviour
{
	public float startWidth;
	public float startHeight;
	public float aspectRatio=0;
	public bool scaleAnimation=false;
	public float scaleAnimationTime=0.3f;
	public float scaleAnimationRatio=0.1f;
	public Bounds boxBounds;
	Vector3 worldSize;
	UIRoot mRoot;
	float parentZindex;
	
	void Start ()
	{
		// An aspect ratio of zero means not yet measured. getBounds also measures on demand.
		if(aspectRatio==0)
			calculateBounds();
	}
	
	/// <summary>
	/// Measure this element. Calculates the bounds and sets the aspect ratio
	/// </summary>
	public void calculateBounds(){
		boxBounds =  NGUIMath.CalculateRelativeWidgetBounds(gameObject.transform.parent.transform,gameObject.transform);
		startWidth=boxBounds.size.x;
		startHeight=boxBounds.size.y;
		aspectRatio=startWidth/startHeight;
		this.mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		// Needs a UIPanel above this object. Its world z is reused when placing.
		parentZindex=NGUITools.FindInParents<UIPanel>(gameObject).gameObject.transform.position.z;
	}
	
	/// <summary>
	/// Gets size of the GameObject given the maximum dimensions
	/// </summary>
	/// <returns>The GameObject size.</returns>
	/// <param name="maxWidth">The maximum width.</param>
	/// <param name="maxHeight">The maximum height.</param>
	public Vector2 getBounds(float maxWidth,float maxHeight){
		if(aspectRatio==0){
			this.calculateBounds();
		}
		Vector2 ret = new Vector2();
		
		// Fits by width first, then limits by height keeping the ratio. Example: ratio 2 in 100 by
		// 30 gives 100 by 50, then 60 by 30.
		ret.x=maxWidth;
		ret.y=ret.x/aspectRatio;
		if (ret.y>maxHeight){
			ret.y=maxHeight;
			ret.x=ret.y*aspectRatio;
		}
		return ret;
	}
	
	/// <summary>
	/// Using this method the position must to be update with a bixed bound: animation. 
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="dimensions">Dimensions.</param>
	public void setDimPosition(Vector2 position,Vector2 dimensions){
		if (this.mRoot == null)
			this.calculateBounds();
		
		// The position is read as screen coordinates through the camera for layer 11. z is then
		// replaced by the panel's z.
		Vector3 pos=NGUITools.FindCameraForLayer(11).ScreenToWorldPoint(position);
		
		pos.z=parentZindex;
		this.gameObject.transform.position= pos;
	}
	
	/// <summary>
	/// Sets the actual Z value label
	/// </summary>
	public void setLabelZ(){
		// Labels are set 0.01 below the panel's z, in world space.
		float newZ=parentZindex-0.01f;
		UILabel[] labels= gameObject.GetComponentsInChildren<UILabel>() ;
		foreach(UILabel label in labels){
			Vector3 pos=label.gameObject.transform.position;
			pos.z=newZ;
			label.gameObject.transform.position=pos;
		}
	}
	
}
