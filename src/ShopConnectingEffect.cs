/*
 * Shows a blocking overlay while MyIAPManager reports a purchase in progress. Update polls
 * isPurchasing and acts only when it changes, fading the CanvasGroup over 0.25 s and toggling its
 * input blocking. On each change the overlay is moved to the last sibling so it draws above the
 * other UI.
 */
using UnityEngine;
using DG.Tweening;

public class ShopConnectingEffect : MonoBehaviour 
{
    [SerializeField] private CanvasGroup _canvasGroup;
    private RectTransform _rectTransform;

    private bool _isConnecting = false;
    private MyIAPManager _myIAPManager;
    
	void Start () 
    {
        _myIAPManager = MyIAPManager.Instance;
        // Starts hidden, with input passing through, until a purchase begins.
        setCanvasGroupOff();
	}
	
	void Update () 
    {
        
        if (_myIAPManager.isPurchasing != _isConnecting)
        {
            _isConnecting = _myIAPManager.isPurchasing;
            if (_isConnecting){
                setCanvasGroupOn();
            }
            else
            {
                setCanvasGroupOff();
            }
            gameObject.transform.SetAsLastSibling();
        }
        
	}

    private void setCanvasGroupOn()
    {
        _canvasGroup.DOFade(1, 0.25f);
        _canvasGroup.interactable = true;
        // Blocking raycasts stops taps from reaching the UI underneath while the purchase runs.
        _canvasGroup.blocksRaycasts = true;
    }

    private void setCanvasGroupOff()
    {
        _canvasGroup.DOFade(0, 0.25f);
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
    }
}
