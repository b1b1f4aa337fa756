using UnityEngine;
using System;

/// <summary>
/// Layout for arrange a set of GameObjects with UILinearLayoutElement components in a linear way, taking into account the size of the container. Tested for UITables, not UIGrids 
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/LinearLayout")]
public class UILinearLayout : MonoBehaviour
{
	/// <summary>
	/// Type of lLayout: horizontal and vertical
	/// </summary>
	public enum lType{
		vertical,
		horizontal
	}
	/// <summary>
	/// Type of horizontal alignment of the Elements in the layout
	/// </summary>
	public enum hAlign{
		left,
		center,
		right
	}
	/// <summary>
	/// Type of vertical alignment of the Elements in the layout
	/// </summary>
	public enum vAlign{
		top,
		middle,
		bottom
	}
	
	/// <summary>
	/// Specific camera for projections: should be the camera that shows this layout. Usually is the UICamera of the panel.
	/// </summary>
	public Camera UICamera;
	/// <summary>
	/// The computed dimensions.
	/// </summary>
	public float computedWidth,computedHeight;
	/// <summary>
	/// The computed margins.
	/// </summary>
	public float computedMarginsX,computedMarginsY;
	/// <summary>
	/// The effective computed dimensions that takes into account the size of the children elements. Can be computedWidth < usedWidth
	/// </summary>
	public float usedWidth,usedHeight;

	public float relativeWidth=1;
	public float relativeHeight=1;
	public float relativeMarginsX=0.1f;
	public float relativeMarginsY=0.1f;
	public UIPanel panel;
	public lType layoutType=lType.horizontal;
	public hAlign horizontalAlign=hAlign.center;
	public vAlign verticalAlign=vAlign.middle;
	public Bounds boxBounds;
	public Vector3 worldSize;
	/// <summary>
	/// Mark this true for repositionate.
	/// </summary>
	public bool repositionNow=false;
	public UILinearLayoutElement[] children;
	/// <summary>
	/// Our rectangle in world coordinates.
	/// </summary>
	public Rect mRect;
	
	/// <summary>
	/// mRect is the full screen centred on the origin. reposition scales it by the relative fields.
	/// </summary>
	void Start ()
	{
		mRect= new  Rect();
		mRect.xMin = -Screen.width*0.5f;
		mRect.yMin = -Screen.height*0.5f;
		mRect.xMax = -mRect.xMin;
		mRect.yMax = -mRect.yMin;
		reposition();
	}
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset(){
		children=null;
		mRect= new  Rect();
		mRect.xMin = -Screen.width*0.5f;
		mRect.yMin = -Screen.height*0.5f;
		mRect.xMax = -mRect.xMin;
		mRect.yMax = -mRect.yMin;
	}

	/// <summary>
	/// Main method for reposition the elements in the layout
	/// </summary>
	public void reposition ()
	{
		//Calculate width and height
		computedWidth =  mRect.width * relativeWidth;
		computedHeight = mRect.height * relativeHeight;
		computedMarginsX = mRect.width * relativeMarginsX;
		computedMarginsY =  mRect.height * relativeMarginsY;
		//Foreach children calculate bounds
		children= gameObject.GetComponentsInChildren<UILinearLayoutElement>();
		Array.Sort(children, delegate(UILinearLayoutElement x, UILinearLayoutElement y) {
			return x.gameObject.name.CompareTo(y.gameObject.name);
		});
		UILinearLayoutElement currentElement ;
		Vector3 elementSize=new Vector3();
		float centerWidth=0;
		float centerHeigth=0;
		// Both sums start with one margin and add each child's size plus a margin, so they cover
		// the whole run including the outer gaps.
		float sumElementsWidth=computedMarginsX;
		float sumElementsHeigth=computedMarginsY;
		
		//Using self computed component used width and height given the relative contribution
		if(layoutType==lType.horizontal){
			// n children along the main axis have n+1 gaps. Example: width 800, margin 80, 3
			// children leave 800 - 4*80 = 480.
			this.usedWidth= computedWidth - computedMarginsX*(children.Length+1);
			this.usedHeight= computedHeight - computedMarginsY*2;
		}else{
			this.usedWidth= computedWidth - computedMarginsX*2;
			this.usedHeight= computedHeight - computedMarginsY*(children.Length+1);
		}
		
		//Sum widths of all childs
		for (int i=0;i<children.Length;i++)
		{
			currentElement=children[i];
			// Measuring again here picks up size changes since the last pass.
			currentElement.calculateBounds();
			elementSize=currentElement.getBounds(this.usedWidth,this.usedHeight);
			sumElementsWidth+=elementSize.x+computedMarginsX;
			sumElementsHeigth+=elementSize.y+computedMarginsY;
		}
		
		if(layoutType==lType.horizontal){
			//Calculate horizontal aligment
			if(horizontalAlign==hAlign.center){ 
				centerWidth=(mRect.width - sumElementsWidth)*0.5f;
			}else if(horizontalAlign==hAlign.left){
				centerWidth=0f;
			}else if(horizontalAlign==hAlign.right){
				centerWidth=mRect.width-sumElementsWidth;
			}
			
			
			if(verticalAlign==vAlign.middle){
				centerHeigth=mRect.height*0.5f;
			}else if(verticalAlign==vAlign.top){
				centerHeigth=mRect.height;
			}else{
				centerHeigth=0;
			}
			
			float lastWidthPosition=centerWidth+computedMarginsX;
			float lastHeigthPosition=centerHeigth;
			Vector2 pos=new Vector2();
			// When children and margins overrun the computed width, each child gets a share of
			// usedWidth in proportion to its own width. The row then starts at the left margin
			// whatever the alignment.
			bool needOverlay=computedWidth<sumElementsWidth;
			if(needOverlay){
				lastWidthPosition=centerWidth=computedMarginsX;
				
			}
			for (int i=0;i<children.Length;i++)
			{
				currentElement=children[i];
				elementSize=currentElement.getBounds(usedWidth,usedHeight);
				if(needOverlay){
					// Example: a child 200 wide, a sum of 800 and a usedWidth of 480 give this
					// child a width limit of 120.
					elementSize=currentElement.getBounds(elementSize.x/sumElementsWidth*usedWidth,usedHeight);
				}
				
				if(horizontalAlign==hAlign.center){
					pos.x=lastWidthPosition+elementSize.x*0.5f;
				}else if(horizontalAlign==hAlign.left){
					pos.x=lastWidthPosition+elementSize.x*0.5f;
				}else if(horizontalAlign==hAlign.right){
					pos.x=lastWidthPosition+elementSize.x*0.5f;
				}
				
				// Top and bottom place the row half a used height plus a margin in from the edge.
				// Middle keeps the centre line.
				if(verticalAlign==vAlign.top){
					lastHeigthPosition=centerHeigth-usedHeight*0.5f-computedMarginsY;
				}else if(verticalAlign==vAlign.bottom){
					lastHeigthPosition=centerHeigth+usedHeight*0.5f+computedMarginsY;
				}
				pos.y=lastHeigthPosition;
				currentElement.setDimPosition(pos,elementSize);
				lastWidthPosition+=elementSize.x+computedMarginsX;
				
			}
		}else if (layoutType==lType.vertical){
			float lastWidthPosition=0f;
			if(horizontalAlign==hAlign.center){
				centerWidth=mRect.width*0.5f;
				lastWidthPosition=centerWidth+computedMarginsX;
			}else if(horizontalAlign==hAlign.left){
				centerWidth=0f;
				lastWidthPosition=centerWidth+computedMarginsX;
			}else if(horizontalAlign==hAlign.right){
				centerWidth=mRect.width;
				lastWidthPosition=centerWidth-computedMarginsX;
			}
			
			//vertical alignment
			float lastHeigthPosition=0;
			if(verticalAlign==vAlign.middle){
				// Middle centres the whole column: the start sits half the total stacked height
				// above the screen middle (on overrun, at the top of the computed height).
				centerHeigth=mRect.height*0.5f+Mathf.Min(sumElementsHeigth,computedHeight)*0.5f;
				lastHeigthPosition=centerHeigth-computedMarginsY;
			}else if(verticalAlign==vAlign.top){
				centerHeigth=mRect.height;
				lastHeigthPosition=centerHeigth-computedMarginsY;
			}else{
				centerHeigth=0;
				lastHeigthPosition=centerHeigth+computedMarginsY;
			}
			Vector2 pos=new Vector2();
			
			// On overrun only the heights shrink, in proportion to each child's height. The start
			// position stays.
			bool needOverlay=computedHeight<sumElementsHeigth;
			for (int i=0;i<children.Length;i++)
			{
				currentElement=children[i];
				elementSize=currentElement.getBounds(this.usedWidth,this.usedHeight);
				if(needOverlay){
					elementSize=currentElement.getBounds(usedWidth,elementSize.y/sumElementsHeigth*usedHeight);
				}
				
				//horizontal and vertical alignments
				
				if(horizontalAlign==hAlign.center){
					pos.x=centerWidth;
				}else if(horizontalAlign==hAlign.left){
					pos.x=lastWidthPosition+(elementSize.x)*0.5f;
				}else if(horizontalAlign==hAlign.right){
					pos.x=lastWidthPosition-elementSize.x*0.5f;
				}
				
				if(verticalAlign!=vAlign.bottom){
					// Each child moves by half its height before it is placed and half plus a margin
					// after, so children are spaced by one margin.
					lastHeigthPosition-=elementSize.y*0.5f;
				}else if(verticalAlign==vAlign.bottom){
					lastHeigthPosition+=elementSize.y*0.5f;
				}
				pos.y=lastHeigthPosition;
				currentElement.setDimPosition(pos,elementSize);
				if(verticalAlign!=vAlign.bottom){
					lastHeigthPosition-=elementSize.y*0.5f+computedMarginsY;
				}else if(verticalAlign==vAlign.bottom){
					lastHeigthPosition+=elementSize.y*0.5f+computedMarginsY;
				}
			}
		}
		
	}

	
	void Update ()
	{
		// The flag is cleared after one pass, so the layout runs only when asked, in the editor
		// too because of ExecuteInEditMode.
		if(repositionNow){
			reposition();
			repositionNow=false;
		}
	}
	
}
