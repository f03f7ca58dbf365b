using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Shows a wrapping carousel. Only the current, next and previous children are active, and they sit
/// around the centre of a content layer three pages long.
/// </summary>
public class CarouselFilmLayer : MonoBehaviour {
  /* GameObject(const): Reference to the ViewPort */
  private GameObject _viewPort;
  /* GameObject(const): Reference to the ContentLayer */
  private GameObject _contentLayer;
  /* int(prop): How many items in one page */
  public int PageSize = 1;
  /* int: Which index to align the first on */
  public int MainIndex = 0;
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

  /* bool(var): Determines if currently snapping */
  private bool _snapH,_snapV;
  /* bool(var): Is the page currently scrolling? */
  private bool _isScrolling;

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
    // Throws while the list is empty, so DrawItems must have run and found at least one child.
    return _items[_currentIndex];
  }
  /// <summary>
  /// Awake sets _autoIndex to -1, so calling this before the first Update throws. After that it
  /// follows _currentIndex.
  /// </summary>
  public GameObject GetAutoItem() {
    return _items[_autoIndex];
  }

  void Awake() {
    _currentIndex = 0;
    // Starting at -1 makes the first Update differ from _currentIndex, so OnAutoSelect is sent
    // once at startup.
    _autoIndex = -1;
    _items = new List<GameObject>();
  }

  // Use this for initialization
  void Start () {
    // Needs children named "Viewport" and "Content". A missing one makes FindChild return null,
    // and .gameObject then throws.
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
    // Fraction of the remaining distance covered per frame. For example, elasticity 0.1 at 60 fps
    // gives 150*0.1/60 = 0.25. Lerp clamps t to 1, so a large factor jumps straight to the target.
    float lerpSpeed = 150f * _scrollRect.elasticity * Time.deltaTime;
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
    
    // onSnapEnd recentres the layout before input comes back, so the next drag starts from the
    // middle page. This needs an EventTrigger on this object.
    if(_snapFinished) {
      onSnapEnd();

      _scrollRect.enabled = true;
      gameObject.GetComponent<EventTrigger>().enabled = true;
      if(PrevButton != null) {
        PrevButton.enabled = true;
      }
      if(NextButton != null) {
        NextButton.enabled = true;
      }
    }
    // Runs every frame, so OnAutoSelect fires once per change of _currentIndex, already on the
    // frame a snap starts.
    onAutoSelect();

  }
  // For auto select
  private void onAutoSelect() {
    if(_autoIndex != _currentIndex) {
      _autoIndex = _currentIndex;
      gameObject.SendMessage("OnAutoSelect",SendMessageOptions.DontRequireReceiver);
    }
  }
  //Reset the size of the viewport in order to accomodate for the item count
  private void resetContentPos() {
    Vector2 viewSize = new Vector2(_viewTransform.rect.width,_viewTransform.rect.height);
    Vector2 itemSize = new Vector2(viewSize.x/PageSize,viewSize.y/PageSize);
    if(IsHorizontal) {
      // Get the width of the viewport, multiply it by the page size to get the new content layer width
      _contentLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(viewSize.x*PageSize*3,itemSize.y);
      _contentLayer.GetComponent<RectTransform>().anchoredPosition = new Vector2(viewSize.x*-PageSize,itemSize.y);
      _snapTarget.x = 0.5f;
      _scrollRect.horizontalNormalizedPosition = 0.5f;
    } else {
      _contentLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(itemSize.x,viewSize.y*PageSize*3);
      _contentLayer.GetComponent<RectTransform>().anchoredPosition = new Vector2(-itemSize.x,viewSize.y*PageSize);
      _snapTarget.y = 0.5f;
      _scrollRect.verticalNormalizedPosition = 0.5f;
    }
  }
  //Draw the contentlayer's children
  public void DrawItems () {
    //Reset and get list of items
    resetContentPos();
    // Without includeInactive, only children active right now are collected. Grandchildren are
    // also returned and are filtered below.
    RectTransform[] t = _contentLayer.GetComponentsInChildren<RectTransform>();
    _itemSize = 0;
    _items.Clear();
    // Goes through every rectTransform inside the contentlayer in order to draw the children into a horizontal/vertical layout.
    foreach(RectTransform x in t) {
      // Only direct children of the content layer count as items.
      if(x == _contentLayer || x.parent != _contentLayer.transform) {continue;}
      float px,py;
      _itemSize++;
      px = 0;py = 0;
      //Setup horizontal values
      if(IsHorizontal) {
        px = _contentLayer.GetComponent<RectTransform>().rect.width / 2;
        py = 0;
      } else {
        //Setup vertical values
        px = 0;
        py = -_contentLayer.GetComponent<RectTransform>().rect.height / 2;
      }
      //Do cache it
      x.anchoredPosition = new Vector2(px,py);
      _items.Add(x.gameObject);
      x.gameObject.SetActive(false);
    }
    // Aligns the items around the current index
    onSnapEnd();
  }
  //onSnapTouchEnd
  private void onSnapEnd() {
    _isScrolling = false;
    resetContentPos();
    // Uses an offset based on the page size in order to correctly align itemas.
    GameObject objZero = _items[_currentIndex];
    // The neighbours wrap: after the last item comes item 0, and before item 0 comes the last
    // item.
    GameObject objPlus = _currentIndex+1 < _items.Count ? _items[_currentIndex+1] : _items[0];
    // With one or two items, the neighbours are the same objects as the current or next item.
    GameObject objMin = _currentIndex-1 >= 0  ? _items[_currentIndex-1] : _items[_items.Count-1];
    
    Vector2 viewSize = new Vector2(_viewTransform.rect.width,_viewTransform.rect.height);
    Vector2 pageSize = new Vector2(viewSize.x/PageSize,viewSize.y/PageSize);
    //Sets all the items to off
    foreach(GameObject y in _items) {
      y.SetActive(false);
    }
    //Set activate for the current/prev/next items
    objZero.SetActive(true);
    objPlus.SetActive(true);
    objMin.SetActive(true);

    //Setup offset for horizontal pages
    if(IsHorizontal) {
      float xOffset = _contentLayer.GetComponent<RectTransform>().rect.width / 2;
      objZero.GetComponent<RectTransform>().anchoredPosition = new Vector2(xOffset,0);
      objPlus.GetComponent<RectTransform>().anchoredPosition = new Vector2(xOffset + pageSize.x,0);
      objMin.GetComponent<RectTransform>().anchoredPosition = new Vector2(xOffset - pageSize.x,0);
    } else {
      //Same for vertical, which mean the x position is 0 and we'll do offsets per page in the Y axis.
      float yOffset = -_contentLayer.GetComponent<RectTransform>().rect.height / 2;
      objZero.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,yOffset);
      // Vertical y grows upward, so the next item goes one page below the current one.
      objPlus.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,yOffset - pageSize.y);
      objMin.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,yOffset + pageSize.y);
    }
  }
  //Checks for first item
  private bool isFirstItem() {
    return _currentIndex == 0;
  }
  //Gets last item index 
  private int lastIndex() {
    // -1 when there are no items.
    return _itemSize -1;
  }
  //Checks for last item
  private bool isLastItem() {
    return _currentIndex == lastIndex();
  }
  //Snaps to next item
  public void snapNext(int i) {
    // Moves forward by i, clamped to the last index. From the last item it wraps to 0 whatever i
    // is.
    if(!isLastItem()) {
      int index = Mathf.Min(lastIndex(),_currentIndex+i);
      _currentIndex = index;
    } else if(isLastItem()){
      _currentIndex = 0;
    }
    snap();
  }
  //Snaps to previous item
  public void snapPrev(int i) {
    // Moves back by i, clamped to 0. From the first item it wraps to the last.
    if(!isFirstItem()) {
      int index = Mathf.Max(0,_currentIndex-i);
      if(index >= 0 ){
        _currentIndex = index;
      }
    } else if(isFirstItem()){
      _currentIndex = lastIndex();
    }
    snap();
  }
  //Snap to index manually
  public void SnapToIndex(int i) {
    // No range check: i must be 0..count-1, or snap throws.
    _isScrolling = false;
    _currentIndex = i;
    snap();
  }
  // Snap items
  private void snap() {
    Vector2 contentPos = _contentTransform.anchoredPosition;
    Vector2 viewSize = new Vector2(_viewTransform.rect.width,_viewTransform.rect.height);
    Vector2 itemSize = new Vector2(viewSize.x/PageSize,viewSize.y/PageSize);
    // Dragging and the buttons stay off while Update animates. Update turns them back on when the
    // snap finishes.
    _scrollRect.enabled = false;
    gameObject.GetComponent<EventTrigger>().enabled = false;
    if(PrevButton != null) {
      PrevButton.enabled = false;
    }
    if(NextButton != null) {
      NextButton.enabled = false;
    }
    if(IsHorizontal) {
      _snapH = true;
      // The item position on X minus viewSize.x / 2 gives us the left position.
      contentPos.x = _items[_currentIndex].GetComponent<RectTransform>().anchoredPosition.x - (viewSize.x / 2);
      //Divides by the width of both sides to give us a normalized position.
      _snapTarget.x = contentPos.x / (viewSize.x*2);
    } else {
      _snapV = true;
      contentPos.y = _items[_currentIndex].GetComponent<RectTransform>().anchoredPosition.y + (viewSize.y/2);
      _snapTarget.y = contentPos.y / (viewSize.y*2);
      // Vertical normalized position is 1 at the top. An item at -600 in a 400-high viewport gives
      // (-600+200)/800 + 1 = 0.5.
      _snapTarget.y = 1f + _snapTarget.y;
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
        // Only the disabling call does anything: it deselects every button under the content
        // layer.
        if(!e) btn.OnDeselect(null);
      }
    }
  }
  //OnTouchBegan Called by parent eventTrigger
  public void OnTouchBegan() {
    _contentStartPos = _contentTransform.anchoredPosition;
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
    if(Mathf.Abs(difference) >= 10) {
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
      itemSize = _viewTransform.rect.width / PageSize;
    }
    float dragDistance = (float)difference/(float)itemSize;
    setButtonsEnabled(true);
    //Evaluates positions and page size to see how many items to move
    if(difference > 10) {
      snapNext(1);
    } else if(difference < -10) {
      snapPrev(1);
    } else {
      snap();
    }
  }
}
