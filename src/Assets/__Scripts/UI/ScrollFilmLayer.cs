using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Lays all children in one row or column, spaced viewport/PageSize apart, and snaps the ScrollRect
/// to item boundaries. It can optionally wrap between the ends.
/// </summary>
public class ScrollFilmLayer : MonoBehaviour {
  /* GameObject(const): Reference to the ViewPort */
  private GameObject _viewPort;
  /* GameObject(const): Reference to the ContentLayer */
  private GameObject _contentLayer;
  /* int(prop): How many items in one page */
  public int PageSize = 3;
  /* int: Which index to align the first on */
  public int MainIndex = 0;
  public bool IsAutoSelect = false;
  /* bool: Is this paging by horizontal? or vertical? */
  public bool IsHorizontal = true;
  /* bool: Draw all elements by default? (Must have elements under ContextLayer) or wait until called drawItems* */
  public bool DrawImmediately = true;
  /* RectTransform(const): Reference to the viewport for content size scaling */
  private RectTransform _viewTransform;
  /* RectTransform(const): Reference to the contentlayer for defining the scrolling range*/
  private RectTransform _contentTransform;
  /* Vector2(var): The starting touch pos */
  private Vector2 _contentStartPos;
  /* Vector2(var): The ending touch pos */
  private Vector2 _contentEndPos;
  /* ScrollRect(const): Reference to the ScrollRect Object */
  private UnityEngine.UI.ScrollRect _scrollRect;
  /* int(var): The source index that has been snapped*/
  private int _currentIndex;
  /* int(var): The source index that has changed automatically*/
  private int _autoIndex;
  /* Vector2(var): Multipurpose normalized position */
  private Vector2 _snapTarget;
  /* int(var): The total number of items inside the contentlayer*/
  private int _itemSize;
  /* list(var): Contains the children objects of the contentlayer */
  private List<GameObject> _items;
  /* bool(prop): Determines if the layer supports infinite (looping) scroll. */
  public bool IsInfinite = false;
  /* bool(var): Is the page currently scrolling? */
  private bool _isScrolling;
  /* float(prop): Drag/scroll offset required to allow tooltips */
  public float Threshold = 10f;
  /* float(prop): Lerp factor */
  public float SnapSpeed = 100f;

  /* bool(var): Determines if currently snapping */
  private bool _snapH,_snapV,_snapInf;

  /* Events */
  public Button PrevButton, NextButton;
  
  /**
   * Get a list of the elements inside the carousel
   * @return: List of GameObject
   */
  public List<GameObject> GetItems() {
    return _items;
  }
  /**
   * Get the currently selected item
   * @return: GameObject
   */
  public GameObject GetCurrentItem() {
    return _items[_currentIndex];
  }
  /// <summary>
  /// _autoIndex starts at 0, so this returns item 0 until auto select picks another.
  /// </summary>
  public GameObject GetAutoItem() {
    return _items[_autoIndex];
  }

  void Awake() {
    _currentIndex = 0;
    _snapInf = false;
    _items = new List<GameObject>();
  }

  // Use this for initialization
  void Start () {
    _viewPort = gameObject.transform.FindChild("Viewport").gameObject;
    _viewTransform = _viewPort.GetComponent<RectTransform>();
    _contentLayer = _viewPort.transform.FindChild("Content").gameObject;
    _contentTransform = _contentLayer.GetComponent<RectTransform>();
    _scrollRect = gameObject.GetComponent<ScrollRect>();

    if(DrawImmediately) {
      DrawItems();
    }
  }
  
  // Update is called once per frame
  void Update () {
    float lerpSpeed = SnapSpeed * _scrollRect.elasticity * Time.deltaTime;
    
    if(_snapInf) {
      // A wrap-around jump moves ten times faster; Lerp clamps t at 1.
      lerpSpeed *= 10;
    }
    bool _snapFinished = false;
    if(_snapH) {
      _scrollRect.horizontalNormalizedPosition = Mathf.Lerp(_scrollRect.horizontalNormalizedPosition,_snapTarget.x,lerpSpeed);
      if(Mathf.Abs(_scrollRect.horizontalNormalizedPosition - _snapTarget.x) < 0.001f) {
        _snapH = false;
        _snapFinished = true;
      }
    }
    if(_snapV) {
      _scrollRect.verticalNormalizedPosition = Mathf.Lerp(_scrollRect.verticalNormalizedPosition,_snapTarget.y,lerpSpeed);
      if(Mathf.Abs(_scrollRect.verticalNormalizedPosition - _snapTarget.y) < 0.001f) {
        _snapV = false;
        _snapFinished = true;
      }
    }
    if(_snapFinished) {
      _snapInf = false;
      onSnapEnd();
    }
    if(IsAutoSelect) {
      onAutoSelect();
    }
  }

  // For auto select
  private void onAutoSelect() {
    // Horizontal only. An item counts as selected when the scroll is within 0.05 of its position,
    // and the message fires only when the index changes.
    for(int i = 0; i<_itemSize;i++) {
      float itemSize = _viewTransform.rect.width / PageSize;
      float snapPos = i * itemSize;
      snapPos = snapPos / (_contentTransform.rect.width - _viewTransform.rect.width);
      if(Mathf.Abs(_scrollRect.horizontalNormalizedPosition - snapPos) < 0.05f) {
        if(i != _autoIndex) {
          _autoIndex = i;
          gameObject.SendMessage("OnAutoSelect",SendMessageOptions.DontRequireReceiver);
        }
      }
    }
  }
  // Called when snapping has finished.
  private void onSnapEnd() {
    _isScrolling = false;
  }

  private void addItems() {

  }
  //Draw the contentlayer's children
  public void DrawItems () {
    // Sets the content height/width to match the max item + offset.

    Vector2 viewSize = new Vector2(_viewTransform.rect.width,_viewTransform.rect.height);
    Vector2 itemSize = new Vector2(viewSize.x/PageSize,viewSize.y/PageSize);
    // Positions are item centres, so the first item starts half an item in. MainIndex pushes it
    // further to that slot. Viewport 600, PageSize 3, MainIndex 1 puts item 0 at 200*0.5 + 200 =
    // 300.
    float offset = IsHorizontal ? itemSize.x * 0.5f : itemSize.y * 0.5f;

    if(MainIndex > -1) {
      offset += IsHorizontal ? itemSize.x * MainIndex : itemSize.y * MainIndex;
    }
    //Reset and get list of items
    RectTransform[] t = _contentLayer.GetComponentsInChildren<RectTransform>();
    _itemSize = 0;
    _items.Clear();
    // Goes through every rectTransform inside the contentlayer in order to draw the children into a horizontal/vertical layout.
    foreach(RectTransform x in t) {
      if(x == _contentLayer || x.parent != _contentLayer.transform) {continue;}
      float px,py;
      px = 0;py = 0;
      
      //Setup horizontal values
      _itemSize++;

      if(IsHorizontal) {
        px = offset;
        py = 0;
      } else {
        //Setup vertical values
        px = 0;
        py = -offset;
      }
      //Add itemsize
      offset += IsHorizontal ? itemSize.x : itemSize.y;

      //Do cache it
      x.anchoredPosition = new Vector2(px,py);
      
      //Horizontal default item stretch
      if(x.anchorMin.x != x.anchorMax.x) {
        // Stretched children get a 10-unit inset on each side.
        x.offsetMax = new Vector2(-10,x.offsetMax.y);
          x.offsetMin = new Vector2(10,x.offsetMin.y);
      }
      // Add to watchlist
      _items.Add(x.gameObject);
    }

    // Creates a margin based on the size of an item * page size in order to stop snapping on the viewport start/end
    // Page Margins: Returns the difference between main height/length and the currently drawn content;
    offset -= IsHorizontal ? itemSize.x * 0.5f : itemSize.y * 0.5f;
    if(MainIndex > -1) {
      offset += IsHorizontal ? itemSize.x * (PageSize-MainIndex-1) : itemSize.y * (PageSize-MainIndex-1);
    }
    
    //Resize content to size of total item length/height * item size, vertically or horizontally
    RectTransform containerRect = _contentLayer.GetComponent<RectTransform>();

    // A stretched cross axis takes its size from the parent. Otherwise it gets one item's size.
    if(IsHorizontal) {
      if(containerRect.anchorMin.y != containerRect.anchorMax.y) {
        containerRect.sizeDelta = new Vector2(offset,0);
        containerRect.anchoredPosition = new Vector2(0,0);
      } else {
        containerRect.sizeDelta = new Vector2(offset,itemSize.y);
        containerRect.anchoredPosition = new Vector2(0,containerRect.rect.height * 0.5f);
      }
    } else {
      if(containerRect.anchorMin.x != containerRect.anchorMax.x) {
        containerRect.sizeDelta = new Vector2(0,offset);
        containerRect.anchoredPosition = new Vector2(0,0);
      } else {
        containerRect.sizeDelta = new Vector2(itemSize.x,offset);
        containerRect.anchoredPosition = new Vector2(-containerRect.rect.width * 0.5f,0);
      }
    }
    // Snaps the values to the current index
    snap();

    //Dirty code: Sets the scrollbar size to 0 to prevent slider magic.
    if(gameObject.GetComponent<ScrollRect>() != null) {
      if(gameObject.GetComponent<ScrollRect>().verticalScrollbar != null) {
        gameObject.GetComponent<ScrollRect>().verticalScrollbar.size = 0;
      }
    }
  }
  //Checks for first item
  private bool isFirstItem() {
    return _currentIndex == 0;
  }
  //Gets last item index 
  private int lastIndex() {
    if(MainIndex == -1) {
      // With MainIndex -1, the last stop is the first item of the final full page. This goes
      // negative when there are fewer items than PageSize, and isLastItem clamps it to 0.
      return _itemSize - PageSize;
    } else {
      return _itemSize - 1;
    }
  }
  //Checks for last item
  private bool isLastItem() {
    return _currentIndex == Mathf.Max(0,lastIndex());
  }
  //Snaps to next item
  public void snapNext(int i) {
    if(!isLastItem()) {
      int index = Mathf.Min(lastIndex(),_currentIndex+i);
      _currentIndex = index;
    } else if(isLastItem() && IsInfinite){
      _currentIndex = 0;
      _snapInf = true;
    }
    snap();
  }
  //Snaps to previous item
  public void snapPrev(int i) {
    if(!isFirstItem()) {
      int index = Mathf.Max(0,_currentIndex-i);
      if(index >= 0 ){
        _currentIndex = index;
      }
    } else if(isFirstItem() && IsInfinite){
      _currentIndex = lastIndex();
      _snapInf = true;
    }
    snap();
  }
  //Snap to index manually
  public void SnapToIndex(int i) {
    _isScrolling = false;
    _currentIndex = i;
    snap();
  }
  // Snap items
  private void snap() {
    Vector2 contentPos = _contentTransform.anchoredPosition;
      if(IsHorizontal) {
        _snapH = true;
        // The current index times the page width gives the item position on X.
        float pageSize = _viewTransform.rect.width / PageSize;
        contentPos.x = _currentIndex * pageSize;
        //Divides by the scrollable width to give us a normalized position.
        float scrollWidth = _contentTransform.rect.width - _viewTransform.rect.width;
        // Guards against a zero scroll range when the content is no longer than the viewport.
        _snapTarget.x = scrollWidth == 0 ? 0 : contentPos.x / scrollWidth;
      } else {
        _snapV = true;
        float pageSize = _viewTransform.rect.height / PageSize;
        contentPos.y = _currentIndex * pageSize;
        float scrollHeight = _contentTransform.rect.height - _viewTransform.rect.height;
        _snapTarget.y = scrollHeight == 0 ? 0 : contentPos.y / scrollHeight;
        // Vertical normalized position runs from 1 at the top, so the fraction is inverted.
        _snapTarget.y = 1f - _snapTarget.y;
      }

      _contentStartPos = contentPos;
      _contentEndPos = contentPos;
      gameObject.SendMessage("OnScrollSnap",SendMessageOptions.DontRequireReceiver);
  }
  // Deselects buttons in items inside the contentlayer when disabling
  private void setButtonsEnabled(bool e) {
    RectTransform[] t = _contentLayer.GetComponentsInChildren<RectTransform>();
    foreach(RectTransform x in t) {
      foreach(Button btn in x.GetComponentsInChildren<Button>()) {
        if(!e) btn.OnDeselect(null);
      }
    }
  }
  //OnTouchBegan Called by parent eventTrigger
  public void OnTouchBegan() {
    _contentStartPos = _contentTransform.anchoredPosition;
    // Cancels any running snap so it does not fight the drag.
    _snapH = false;
    _snapV = false;
    _isScrolling = true;
  }
  //OnTouchMoved Called by parent eventTrigger
  public void OnTouchMoved() {
    // Sets the get X/Y based on orientation
    if(_itemSize > PageSize||MainIndex != -1) {
      _contentEndPos = _contentTransform.anchoredPosition;
    }
    float difference = 0;
    if(IsHorizontal) {
      difference = _contentStartPos.x - _contentEndPos.x;
    }
    else {
      difference = _contentEndPos.y - _contentStartPos.y;
    }
    if(Mathf.Abs(difference) >= Threshold) {
      setButtonsEnabled(false);
    }
  }
  //OnTouchEnded called by parent eventTrigger
  public void OnTouchEnded() {
    // Prevents onMouseUp from triggering multiple times;
    if (!_isScrolling) { return; }
    _isScrolling = false;
    float difference = 0;
    float itemSize;
    if(IsHorizontal) {
      difference = _contentStartPos.x - _contentEndPos.x;
      //Sets item size based on content size
      itemSize = _viewTransform.rect.width / PageSize;
    }
    else {
      difference = _contentEndPos.y - _contentStartPos.y;
      itemSize = _viewTransform.rect.height / PageSize;
    }
    float dragDistance = (float)difference/(float)itemSize;
    setButtonsEnabled(true);
    //Evaluates positions and page size to see how many items to move
    if(difference > Threshold) {
      // Ceil rounds any drag past Threshold up. With pitch 200, a 250-unit drag gives 1.25 and
      // moves two items.
      snapNext((int)Mathf.Ceil(dragDistance));
    } else if(difference < -Threshold) {
      // Negation keeps the count positive: -1.25 floors to -2, so it steps back two items.
      snapPrev((int)-Mathf.Floor(dragDistance));
    } else {
      snap();
    }
  }
}
