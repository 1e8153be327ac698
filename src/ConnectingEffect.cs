/*
 * Spins the triangle image five degrees per frame around Z, wrapping the angle back to zero at
 * 360.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectingEffect : MonoBehaviour {

	[SerializeField]
	Image _imgBg;
	[SerializeField]
	Image _imgConnecting;
	[SerializeField]
	Image _imgTriangle;

	float rotate;

	void Start () {
		
	}
	
	void Update () {
		_imgTriangle.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotate));
		rotate += 5;

		if(rotate >= 360){
			rotate = 0;
		}
	}
}
