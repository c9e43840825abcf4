/*
 * Shows objectA during the first Interval seconds of each two-Interval cycle of real time since
 * startup, and objectB during the second. Start and OnEnable set the side at once; Update changes
 * visibility only when the phase crosses into the other half.
 */
using UnityEngine;

public class BRINENEX_DisplayAlternately : MonoBehaviour {
	public GameObject objectA;
	public GameObject objectB;
	public float Interval = 0.5f;
	private bool turn;

	void Start() {
		
		// With Interval 0.5, a real time of 1.3 seconds gives a phase of 0.3, which falls in side
		// A.
		float time = Time.realtimeSinceStartup % (Interval * 2f);
		if (time < Interval) {
			//A面
			turn = true;
			
		} else if (Interval <= time) {
			//B面
			if (turn) {			
				turn = false;
			}
		}	
		UpdateVisible(turn);	

	}

	void OnEnable() {
		
		float time = Time.realtimeSinceStartup % (Interval * 2f);
		if (time < Interval) {
			//A面
			turn = true;
			
		} else if (Interval <= time) {
			//B面
			if (turn) {			
				turn = false;
			}
		}	
		UpdateVisible(turn);
		
	}


	// Update is called once per frame
	void Update () {
		float time = Time.realtimeSinceStartup % (Interval * 2f);
		if (time < Interval && !turn) {
			//A面
			turn = true;
			UpdateVisible(turn);
		} else if (Interval <= time && turn) {
			//B面
			turn = false;
			UpdateVisible(turn);
			
		}	

	}
	
	/// <summary>
	/// Exactly one of the two objects is active after each call.
	/// </summary>
	public void UpdateVisible(bool sideA) {
		NGUITools.SetActive(objectA, sideA);
		NGUITools.SetActive(objectB, ! sideA);
	}


}
