/*
 * Spawns one prefab instance under this object per accepted click; ThrottleFirst drops further
 * clicks for one second after each accepted one.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class TestButton : MonoBehaviour {
	public Button test;
	public GameObject prefab;

	void Start () {
		test.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_ => {
			GameObject.Instantiate(prefab,transform);
			Debug.Log("start");
		});
	}
		
	void Update () {
		
	}
}
