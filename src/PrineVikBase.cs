/*
 * Drives an AR session in a Unity scene. On Awake it initializes the native library through the
 * PrineVik singleton, registers every scene marker, starts matching and applies cloud or app keys
 * for the chosen recognition mode. On Android without camera permission, setup waits until a
 * permission message arrives through Update. Each frame, Update drains the shared
 * PrineVik.mMessageList into events on this behaviour, then advances the native update while AR is
 * running.
 */
using UnityEngine;
using System;

public class PrineVikBase : PrineVikEventBehaviour
{
    public enum EMarkerType
    {
        Image = 0,
        Markerless = 1,
        ImageExtension = 2
    }

    //识别模式设置，图片or无标识or扩展图片
    public EMarkerType markerType = EMarkerType.Image;

    //使用线上图片
    public bool is_use_cloud = false;

    //是否私有云
    public bool privateCloud = false;

    //无标识追踪时要移动的父节点
    public GameObject markerlessParent;

    public bool isMirror = false;

    //形状识别的精度
    public int shapeMatchAccuracy = 5;

    //跟踪功能开关
    public bool tracking = true;

    //图片识别模式下最大同时识别数量
    public int simultaneousTrackingMax = 1;

    //线上图片开发模式的秘钥
    public string accessKey = "";

    //线上图片开发模式的秘钥
    public string secretKey = "";

    //扩展识别模式APP KEY
    public string appKey = "";

    public float sceneScale = 1.0f;//场景缩放 用于调整场景内物体大小，例如，物体长度为1，则在此输入 1000。则现实中的效果为1米。

    public string cloudURL = string.Empty;

    public bool useAREnvironmentProbe;

    private string permissionName = "android.permission.CAMERA";
    /// <summary>
    /// A value below -1 means unset: initSDK then picks 2 for Image mode and -1 for the other
    /// modes.
    /// </summary>
    protected int CameraFocusMode = -2;

    private bool isARRunning = false;
    /// <summary>
    /// Stays false until initSDK reaches its end, which blocks EnableAR and lets a later permission
    /// grant start setup.
    /// </summary>
    private bool isInit = false;
    [HideInInspector]
    public int CameraIndex = 1;

    [HideInInspector]
    public bool requestPermission = false;

    private UnityEngine.ITricking currTracking = null;

    protected virtual void Awake()
    {

        if (Application.platform == RuntimePlatform.Android)
        {
            PrineVik.GetInstance().SetNativeCallback();
            bool res = false;
            PrineVikAndroidHelper helper = PrineVik.GetInstance().helper as PrineVikAndroidHelper;
            
            helper.checkPermission(permissionName, ref res);
           
            // Without permission, setup stops here; OnMessageReceived runs initSDK once a matching
            // PERMISSION_GRANTED message is drained in Update.
            if (!res)
            {
                helper.requestPermission(permissionName);
                return;
            }
        }
        initSDK();
    }
    
    private void initSDK()
    {
        if(CameraFocusMode < -1)
        {
            CameraFocusMode = markerType == EMarkerType.Image ? 2 : -1;
        }
        // Order matters: the library is initialized, all scene targets are added and finalized,
        // and only then does matching start.
        PrineVik.GetInstance().init(CameraIndex, (int)markerType, false, simultaneousTrackingMax, isMirror, sceneScale, CameraFocusMode);
        AddTargetsNew();
        PrineVik.GetInstance().match();
        if ((markerType == EMarkerType.Image) && is_use_cloud)
        {
            if (accessKey.Equals("") || secretKey.Equals(""))
            {
                Debug.LogError("key error");
            }
            else
            {
                // Only a private cloud uses cloudURL, and only an absolute URI is forwarded; a
                // relative string or a public cloud passes null.
                System.Uri url = privateCloud ? new System.Uri(cloudURL, System.UriKind.RelativeOrAbsolute) : null;
                PrineVik.GetInstance().setUser(accessKey, secretKey, is_use_cloud, (url != null && url.IsAbsoluteUri ? url : null));
            }
        }
        // These modes authenticate with the access/secret pair when cloud is on, otherwise with
        // appKey, whose check reports success as result 1.
        if (markerType == EMarkerType.Markerless || markerType == EMarkerType.ImageExtension)
        {
            if (is_use_cloud)
            {
                if (string.IsNullOrEmpty(accessKey) || string.IsNullOrEmpty(secretKey))
                {
                    Debug.LogError("Cloud Key error");
                }
                else
                {
                    PrineVik.GetInstance().setUser(accessKey, secretKey, is_use_cloud, null);
                }
            } else
            {
                if (string.IsNullOrEmpty(appKey))
                {
                    Debug.LogError("APP Key error");
                }
                else
                {
                    int result = 0;
                    PrineVik.GetInstance().setAPPKey(appKey, ref result);
                    if (result != 1)
                    {
                        Debug.LogError("APP Key error");
                    }
                }
            }
            
        }
        if (markerType == EMarkerType.Markerless)
        {
            if (markerlessParent == null)
            {
                Debug.LogError("MarkerlessNode error");
                // Returning here leaves isARRunning and isInit false, so Update never calls the
                // native update and EnableAR does nothing.
                return;
            }else
            {
                this.currTracking = markerlessParent.GetComponent(typeof(UnityEngine.ITricking)) as UnityEngine.ITricking;
            }
        }
        this.isARRunning = true;
        this.isInit = true;
    }

    public void EnableAR(bool b)
    {
        // Ignored until setup finishes or while a permission request is flagged; same-value calls
        // do nothing, so repeated pause events open or close the camera once.
        if (!isInit || requestPermission)
            return;

        if (this.isARRunning != b)
        {
            this.isARRunning = b;
            if (b == true)
            {
                int opened = 0;
                PrineVik.GetInstance().OpenCamera(CameraIndex, ref opened);
            }
            else
            {
                PrineVik.GetInstance().CloseCamera();
            }
        }
    }

    void Update()
    {
        // The list is cleared after the loop, so each queued message is dispatched exactly once.
        foreach(String[] data in PrineVik.mMessageList)
        {
            OnMessageReceived(data);
        }
        PrineVik.mMessageList.Clear();

        if (isARRunning)
        {
            PrineVik.GetInstance().update();
        }
        
        
    }

    void OnApplicationPause(bool pause)
    {
        Debug.Log("OnApplicationPause pause=" + pause);
        EnableAR(!pause);
    }

    protected virtual void OnDestroy()
    {
        PrineVik.GetInstance().unloadResource();
    }

    private void AddTargetsNew()
    {
        GameObject[] gameObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
        foreach (GameObject gameObject in gameObjects)
        {
            IMarker target = gameObject.GetComponent(typeof(IMarker)) as IMarker;
            if (target != null)
            {
                // Outside Android and iOS the marker path becomes an absolute path under
                // StreamingAssets; on those two platforms the marker's own path is kept.
                if(RuntimePlatform.Android != Application.platform && RuntimePlatform.IPhonePlayer != Application.platform)
                {
                    target.storageType = PrineVik.StorageType.Absolute;
                    target.SetPath(Application.streamingAssetsPath + "/" + target.GetPath());
                }
                PrineVik.GetInstance().addTargetNew(target);
            }
        }
        PrineVik.GetInstance().FinishAddImageTarget();
    }

    public void UpdateTracking(int stateCode)
    {
        // Only a changed state code in Markerless mode acts: code 1 shows the parent's children,
        // any other hides them. With lastTrackingState starting at -1, calls 1, 1, 0 show, skip,
        // then hide.
        if(markerType == EMarkerType.Markerless && lastTrackingState != stateCode)
        {
            bool active = stateCode == 1;
            foreach(Transform child in this.markerlessParent.transform)
            {
                child.gameObject.SetActive(active);
            }
            if(currTracking != null)
            {
                currTracking.UpdateTracking(stateCode);
                currTracking.SetActive(active);
            }
        }
        this.lastTrackingState = stateCode;
    }
    public void Set3DPos(Vector4 newPos)
    {
        if(markerType == EMarkerType.Markerless && markerlessParent)
        {
            // The Vector4 converts to Vector3, dropping w; world rotation is reset so only
            // position follows the pose.
            this.markerlessParent.transform.localPosition = newPos;
            this.markerlessParent.transform.eulerAngles = new Vector3(0, 0, 0);
        }
    }

    public void OnMessageReceived(String[] data)
    {
        String state = data[0];
        String msg = data[1];

        // The isInit check keeps a repeated grant from initializing twice. Every message is then
        // dispatched with its first element as event name and second as data.
        if(state == "PERMISSION_GRANTED"&& msg == permissionName&& !isInit)
        {
            initSDK();
        }

        DispatchEvent(state, msg);

    }
    private int lastTrackingState = -1;
}
