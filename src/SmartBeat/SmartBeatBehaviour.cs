using UnityEngine;
// SmartBeat SDK 1.4.5

namespace SmartBeat
{
    public class SmartBeatBehaviour : MonoBehaviour {
        const string APP_KEY = "YOUR_SMARTBEAT_APP_KEY"; // ここは該当のSmartBeatのapplication key

        void Awake()
        {
            SmartBeat.init(APP_KEY, enabled());
            init();
        }

        void init()
        {
        }

        bool enabled() {
            bool isEnabled = true;

            #if UNITY_EDITOR
            isEnabled = true; // エディタ上でプロファイリングする場合はtrueにしてください。
            #endif

            return isEnabled;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            SmartBeat.onPause(pauseStatus);
        }
    }
}
