using UnityEngine;

public class DeviceInfo : MonoBehaviour {
    private static AndroidJavaClass deviceInfo = new AndroidJavaClass("com.happymagenta.deviceinfo.HMDeviceInfo");

    public static float screenScaleFactor {
        get {
            float factor = 1;
#if UNITY_ANDROID
            if (Application.platform == RuntimePlatform.Android) {
                factor = deviceInfo.CallStatic<float>("screenScaleFactor");
            }
#endif
            return factor;
        }
    }
}
