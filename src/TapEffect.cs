using UnityEngine;

public class TapEffect : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem tapEffect = null;

    [SerializeField]
    private Camera _camera = null;

	// Use this for initialization
	void Start ()
	{
        // Kept across scene loads, so the camera and particle references must stay valid too.
        DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (Input.GetMouseButtonDown(0))
		{
            // mousePosition has z 0. With a camera facing +Z, adding forward*10 places the effect
            // 10 units in front of it.
            tapEffect.transform.position = _camera.ScreenToWorldPoint(Input.mousePosition + _camera.transform.forward * 10f);
            tapEffect.Emit(1);
		}
    }
}
