// Stands in for ListPositionCtrl (LanKuDot's circular scrolling list, as modified by the game): nothing scrolls; the moves are summed.
using UnityEngine;

public class ListPositionCtrl : MonoBehaviour
{
    // The total number of slots the content was moved by.
    public int ContentOffset;

    public void moveContentBy(int displacement) { ContentOffset += displacement; }
}
