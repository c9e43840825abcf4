/*
 * Draws an on-screen bar with buttons that step, play, pause or stop the ParticleSystem on this
 * object, and shows the system's current time.
 */
using UnityEngine;

public class BRINENEX_ParticleSimulate : MonoBehaviour {
	
	ParticleSystem particle;
	
	// Use this for initialization
	void Start () {
		// If there is no ParticleSystem, particle stays null and the label shows "-".
		particle = gameObject.GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI() {
		float btnWait = 100f;
		Rect r_box = new Rect(20, Screen.height - 100 - 20, Screen.width - 40, 60);
		Rect r_btn = new Rect(20, Screen.height - 100, 80, 20);	// Start box
		// The rectangle moves right by 100 before each use, so the buttons start at x 120, 220,
		// 320 and 420.
		System.Func<Rect> setBtnRect = delegate() {
			r_btn.x += btnWait;
			return r_btn;
		};
		
		GUI.Box(r_box, string.Format("Particle Controller {0}f", (particle != null ? particle.time.ToString() : "-")));
		if (GUI.Button(new Rect(setBtnRect()), "Simulate"))
			Simulate();
		if (GUI.Button(new Rect(setBtnRect()), "Play"))
			Play();
		if (GUI.Button(new Rect(setBtnRect()), "Pause"))
			Pause();
		if (GUI.Button(new Rect(setBtnRect()), "Stop"))
			Stop();

	}
	
	// パーティクルを進める
	[ContextMenu("Simulate")]
	void Simulate() {
		// Advances by the unscaled frame time, including child systems, without restarting.
		particle.Simulate(Time.unscaledDeltaTime, true, false);
	}
	
	// パーティクル再生
	[ContextMenu("Play")]
	void Play() {
		particle.Play();		
	}
	
	// パーティクル一時停止
	[ContextMenu("Pause")]
	void Pause() {
		particle.Pause();
	}
	
	// パーティクル停止（再生時間をリセットして止める）
	[ContextMenu("Stop")]
	void Stop() {
		particle.Stop();
		particle.time = 0f;
		// Simulating zero time with restart set rebuilds the system at its start, so nothing from
		// the old run stays visible.
		particle.Simulate(0, true, true);
	}

}
