/*
 * Shows the notice screen. On Start it marks notices as read, opens the notice web view sized from
 * the canvas, and scrolls a background every frame. Closing the screen hides the web view and
 * destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;

public class NoticeDialog : MonoBehaviour
{
    [SerializeField] private RectTransform _bgs;
    [SerializeField] private Button _btnClose;

    private Vector3 posBgs;

    void Start()
    {
        GameManager.Instance.SetReadNotice();

        CallerelManager.Instance.ShowNoticeWebView(getNoticeViewSize());

        _btnClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");

            CallerelManager.Instance.HideNoticeWebView();
            Destroy(gameObject);
        });

        posBgs = _bgs.localPosition;

        _bgs.gameObject.SetActive(true);

        this.UpdateAsObservable()
            .Subscribe(_ => {
                this.MoveBg(_bgs, -0.005f, 0.003f);
            }
        );
    }

    /// <summary>
    /// Moves the transform by (dx, dy) in world space each frame. Once its local y reaches 225, it
    /// snaps back to the position saved in Start, which makes the drift loop.
    /// </summary>
    public void MoveBg(Transform transform, float dx, float dy)
    {
        transform.position += new Vector3( dx, dy, 0 );

        if(225 <= transform.localPosition.y)
        {
            transform.localPosition = posBgs;
        }
    }

    /// <summary>
    /// The width is 90% of the canvas and the x offset is 5%, which centres the view horizontally;
    /// the height is the canvas height minus 80, starting at y 0. For example, a 750 by 1334 canvas
    /// gives x 37.5, width 675 and height 1254.
    /// </summary>
    private Rect getNoticeViewSize()
    {
        var canvasRect = Common.GetActiveSceneCanvas().GetComponent<RectTransform>();

        var offset = new Vector2(
            canvasRect.sizeDelta.x * 0.1f / 2, 
            0
        );

        var size = new Vector2(
            canvasRect.sizeDelta.x * 0.9f,
            canvasRect.sizeDelta.y - 80
        );
        return new Rect(offset.x, offset.y, size.x, size.y);
    }
}
