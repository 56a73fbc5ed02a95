using UnityEngine;

public class DeviceInfo : MonoBehaviour {
    private static AndroidJavaClass deviceInfo;

    public static float screenScaleFactor {
        get {
            float factor = 1;
#if UNITY_ANDROID
            if (Application.platform == RuntimePlatform.Android) {
                if (deviceInfo == null)
                    deviceInfo = new AndroidJavaClass("com.happymagenta.deviceinfo.HMDeviceInfo");
                factor = deviceInfo.CallStatic<float>("screenScaleFactor");
            }
#endif
            return factor;
        }
    }
}
