/*
 * Wraps a native AR tracking engine for Unity as a lazily created singleton that forwards nearly
 * every call to a platform helper chosen in the constructor (Android, iOS, or a default one for
 * the editor and desktop). init must run first: it opens the camera, sets the main camera's field
 * of view, sizes the background quad under the main camera, creates the background textures and
 * starts capture. After that, each update() call in the tracking state runs updateTracking. That
 * method pulls pose matrices and a comma-separated list of target names from the helper, then
 * moves Camera.main and the registered target GameObjects according to the marker type given to
 * init. Targets are registered by file path in mMarkers, and their find flags decide which ones
 * are shown each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

public class PrineVik
{

    /// <summary>
    /// Set from init and SetCameraMirror; in image mode it negates the X scale of every placed
    /// target.
    /// </summary>
    private bool isCameraMirror = false;
    /// <summary>
    /// True only on a mobile platform when camera index 1 was opened; it flips the background
    /// rotation, the image-mode pose offset, the target Z scale and the camera X scale.
    /// </summary>
    private bool isFrontCamera = false;
    /// <summary>
    /// Cleared at the start of every updateTracking and set again only when a pose was applied that
    /// frame; read through ARTracking.
    /// </summary>
    private bool isTracking = false;

    /// <summary>
    /// Cdecl signature the native engine uses to report a code and a message; an instance is turned
    /// into a function pointer in SetNativeCallback.
    /// </summary>
    [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
    public delegate void NativeCallback(string code, string message);
    /// <summary>
    /// Each entry is a two-element array, code first and message second, appended in arrival order
    /// by OnNativeMessageReceived.
    /// </summary>
    public static List<string[]> mMessageList = new List<string[]>();


    /// <summary>
    /// Created on the first GetInstance call and returned unchanged afterwards.
    /// </summary>
    private static PrineVik instance = null;
    /// <summary>
    /// Drives the switch in update(): only E_Init and E_Tracking cause work, and E_Error has no
    /// case there.
    /// </summary>
    public enum EState
    {
        E_Init = 0,
        E_Tracking,
        E_Lost,
        E_CameraNotOpened,
        E_Error
    }
    /// <summary>
    /// init sets this to E_Tracking once setup is done.
    /// </summary>
    public EState state;



    public enum MarkerType
    {
        ImageType = 0,
        BinaryType
    };

    public enum StorageType
    {
        Assets = 0,
        Absolute,
    };


    //raw image
    private float fov;
    /// <summary>
    /// Allocated in init as 160 doubles and overwritten by helper.GetMatchResult every frame;
    /// PrineVikUtils.getMatrix reads pose i from it, and the branches below also read raw values
    /// starting at index 17.
    /// </summary>
    private double[] vmMatrixData;
    /// <summary>
    /// The main camera's first child, found in init; its renderer shows the camera frame.
    /// </summary>
    private GameObject backGround;
    /// <summary>
    /// Full-size frame texture: a wrapper over a native texture on mobile, a CPU texture refilled
    /// each frame elsewhere.
    /// </summary>
    private Texture2D bgTexture1;
    /// <summary>
    /// Half-size single-channel texture, created only in the mobile branch of initBGTexture.
    /// </summary>
    private Texture2D bgTexture2;
    /// <summary>
    /// Base scale of the background quad, recomputed each frame; flipped variants are derived from
    /// it.
    /// </summary>
    private Vector3 bgscale;


    /// <summary>
    /// Found or added on the PrineVikBase object only when arbase.useAREnvironmentProbe is set.
    /// </summary>
    private AREnvironmentProbe mAREnvironmentProbe = null;

    private float aspectRatio;
    /// <summary>
    /// Copied from init and compared with PrineVikBase.EMarkerType values to pick a branch in
    /// updateTracking.
    /// </summary>
    private int markerType;

    /// <summary>
    /// 找到的物件.
    /// </summary>
    public class MarkerMap
    {
        /// <summary>
        /// Optional; entries without a GameObject still get their marker activated and sized but
        /// are never posed.
        /// </summary>
        public GameObject gameObject;
        public IMarker marker;
        /// <summary>
        /// Cleared and recomputed every frame in the image branches, then passed to
        /// marker.SetActive.
        /// </summary>
        public bool find;
    };
    /// <summary>
    /// width and height come from helper.InitBGTexture; tex1 and tex2 hold the native handles on
    /// mobile only.
    /// </summary>
    ExternalTextureDesc externalTexture;

    /// <summary>
    /// Keyed by marker path; keys are matched, after trimming, against names reported by the native
    /// engine.
    /// </summary>
    private Dictionary<string, MarkerMap> mMarkers = new Dictionary<string, MarkerMap>();


    // Delegate declaration (Required)
    [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
    public delegate void DebugLogDelegate(string str);
    /// <summary>
    /// Handed to the default helper in the editor; messages are discarded.
    /// </summary>
    static void OnDebugLog(string str)
    {
    }

    [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
    public delegate void MatchingResultDelegate(int result);
    static void ShapeMatchingCallBack(int success)
    {

    }

    /// <summary>
    /// Called from native code through nativeCallback; logs the message and queues it in
    /// mMessageList.
    /// </summary>
    static void OnNativeMessageReceived(string code, string message)
    {
        Debug.Log("OnNativeMessageReceived code=" + code + " message = " + message);
        string[] msg = new string[2];
        msg[0] = code;
        msg[1] = message;
        mMessageList.Add(msg);
        Debug.Log("OnNativeMessageReceived push");
    }


    /// <summary>
    /// Fixed for the object's lifetime by the constructor.
    /// </summary>
    private IPrineVikHelper _helper;
    private PrineVikBase mPrineVikBase;


    public IPrineVikHelper helper
    {
        get
        {
            return _helper;
        }
    }

    public PrineVikBase arbase
    {
        get
        {
            // Looks up the component on Camera.main only while nothing has been cached yet, so a
            // missing component is searched for again on each access.
            if (mPrineVikBase == null)
            {
                mPrineVikBase = Camera.main.GetComponent<PrineVikBase>();
            }
            return mPrineVikBase;
        }
    }

    /// <summary>
    /// Frame size and native texture handles filled by helper.InitBGTexture.
    /// </summary>
    struct ExternalTextureDesc
    {
        public IntPtr tex1;
        public IntPtr tex2;
        public int width;
        public int height;
    };

    /// <summary>
    /// Private so instances come only from GetInstance; the helper type depends on the runtime
    /// platform, with every platform other than Android and iOS getting the default helper.
    /// </summary>
    private PrineVik()
    {

        if (Application.platform == RuntimePlatform.Android)
        {
            _helper = new PrineVikAndroidHelper();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _helper = new VoidARiOSHelper();
        }
        else
        {
            _helper = new PrineVikDefaultHelper();
        }

    }

    public static PrineVik GetInstance()
    {
        if (instance == null)
        {
            instance = new PrineVik();
        }

        return instance;
    }

    public void setShapeMatchLevel(int lvl)
    {
        helper.SetShapeMatchLevel(lvl);
    }

    // kept alive: the engine calls it long after it is handed over
    static NativeCallback nativeCallback = new NativeCallback(PrineVik.OnNativeMessageReceived);
    public void SetNativeCallback()
    {

        // Uses the static delegate field so the pointer given to the engine keeps a live target.
        IntPtr CallBack = Marshal.GetFunctionPointerForDelegate(nativeCallback);
        (helper as PrineVikAndroidHelper).setNativeCallback(CallBack);

    }

    int isReplaceObject = 1;
    /// <summary>
    /// Receives the error code reported by the markerless start and reset calls.
    /// </summary>
    int markerlessErrorCode;
    /// <summary>
    /// Order matters: the engine is initialized before the camera opens, the FOV is read after
    /// opening, and textures exist before capture starts; state becomes E_Tracking at the end.
    /// </summary>
    public void init(int cameraIndex, int _markerType, bool extensionTracking, int trackmax, bool isMirror, float sceneScale, int focusMode)
    {
        int cameraOpened = 0;

        helper.Init(_markerType, extensionTracking, trackmax, isMirror, sceneScale, focusMode);


        OpenCamera(cameraIndex, ref cameraOpened);



        markerType = _markerType;

        float fovX = 0, fovY = 0;
        // fov comes back in radians; fovX and fovY are multiplied by the quad distance below, so
        // they act as extents per unit of depth.
        helper.GetFOV(Screen.width, Screen.height, ref fov, ref fovX, ref fovY);


        // Radians to degrees, e.g. 1.0 becomes about 57.3.
        Camera.main.fieldOfView = fov * 180 / Mathf.PI;

        if (Application.isEditor)
        {
            //callback
            IntPtr CallBack = Marshal.GetFunctionPointerForDelegate(new DebugLogDelegate(OnDebugLog));
            (helper as PrineVikDefaultHelper).SetDebugLog(CallBack);
        }

        ///初始化背景

      backGround = Camera.main.transform.GetChild(0).gameObject;
      backGround.GetComponent<Renderer>().enabled = true;
      // Placing the quad 10 units inside the far plane keeps it inside the frustum and behind
      // scene content.
      backGround.transform.localPosition = new Vector3(0, 0, Camera.main.farClipPlane - 10);
      
      // Example: far plane 1000 gives z = 990, so an fovX of 1.2 becomes a quad width of 1188.
      fovX *= backGround.transform.localPosition.z;
      fovY *= backGround.transform.localPosition.z;
      

      // Negative Y flips the frame vertically.
      backGround.transform.localScale = new Vector3(fovX, -fovY, 1);
      
      initBGTexture();

        // Room for ten 16-value matrices.
        vmMatrixData = new double[16 * 10];


        isCameraMirror = isMirror;
        StartCapture();
        
        state = EState.E_Tracking;

    }

    /// <summary>
    /// On mobile the frame lives in native textures wrapped as a full-size Yp plane and a half-size
    /// CbCr plane and combined by a YUV shader; elsewhere a plain texture is created and filled
    /// from a pixel buffer in updateTracking.
    /// </summary>
    void initBGTexture()
    {


      Material mat = backGround.GetComponent<Renderer>().material;



        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
                int tex_1 = 0;
                int tex_2 = 0;
                // The helper reports the native texture ids and the frame size.
                helper.InitBGTexture(ref tex_1, ref tex_2, ref externalTexture.width, ref externalTexture.height);

                externalTexture.tex1 = (IntPtr)tex_1;
                externalTexture.tex2 = (IntPtr)tex_2;
               

                bgTexture1 = Texture2D.CreateExternalTexture(externalTexture.width, externalTexture.height, TextureFormat.RGBA32, false, false, externalTexture.tex1);
                bgTexture1.filterMode = FilterMode.Bilinear;
                bgTexture1.wrapMode = TextureWrapMode.Clamp;

                // Chroma plane at half resolution, e.g. 1280x720 gives 640x360.
                bgTexture2 = Texture2D.CreateExternalTexture(externalTexture.width / 2, externalTexture.height / 2, TextureFormat.Alpha8, false, false, externalTexture.tex2);
                bgTexture2.filterMode = FilterMode.Bilinear;
                bgTexture2.wrapMode = TextureWrapMode.Clamp;

                // Android in linear color space gets the Linear variant of the shader.
                if (Application.platform == RuntimePlatform.Android && QualitySettings.activeColorSpace == ColorSpace.Linear)
                {
                    mat.shader = Shader.Find("Unlit/YUV420Linear");
                }
                else
                {
                    mat.shader = Shader.Find("Unlit/YUV420");
                }


                // The shader reads these two properties by name, so they must match the shader.
                mat.SetTexture("Yp", bgTexture1);
                mat.SetTexture("CbCr", bgTexture2);

        }
        else
        {

            int tex_0 = 0;
            int tex_1 = 0;
            helper.InitBGTexture(ref tex_0, ref tex_1, ref externalTexture.width, ref externalTexture.height);
         
            // Refilled with SetPixels32 every frame in updateTracking.
            bgTexture1 = new Texture2D(externalTexture.width, externalTexture.height, TextureFormat.RGBA32, false);
            bgTexture1.filterMode = FilterMode.Bilinear;
            bgTexture1.wrapMode = TextureWrapMode.Clamp;

        }




        // Reuses an existing probe component before adding a new one.
        if (arbase.useAREnvironmentProbe)
        {
            mAREnvironmentProbe = arbase.GetComponent<AREnvironmentProbe>();
            if (mAREnvironmentProbe == null)
            {
                mAREnvironmentProbe = arbase.gameObject.AddComponent<AREnvironmentProbe>();
            }
            mAREnvironmentProbe.Create(mat, bgTexture1, bgTexture2);


        }



    }

    public bool isMarkerExist(string name)
    {
        return mMarkers.ContainsKey(name);

    }

    /// <summary>
    /// Registers a target without telling the native engine; for a path already present the earlier
    /// entry is kept.
    /// </summary>
    public void addCloudTarget(IMarker m, GameObject obj)
    {
        

        MarkerMap map = new MarkerMap();
        map.gameObject = obj;
        map.marker = m;

        if (!mMarkers.ContainsKey(m.GetPath())) { 
            mMarkers.Add(m.GetPath(), map);
        }

    }

    /// <summary>
    /// opened becomes 1 or 0 from the helper result; the front-camera flag is derived from the
    /// index only on mobile platforms.
    /// </summary>
    public void OpenCamera(int cameraIndex, ref int opened)
    {
        if (helper.OpenCamera(cameraIndex, 800, 480, 0))
        {
            opened = 1;
        }
        else
        {
            opened = 0;
        }

        if (Application.isMobilePlatform)
        {
            isFrontCamera = (cameraIndex == 1);
        }
        else
        {
            isFrontCamera = false;
        }

    }

    public void CloseCamera()
    {
        helper.CloseCamera();
    }

    public void StartCapture()
    {
        helper.StartCapture();
    }
    public void StopCapture()
    {
        helper.StopCapture();
    }

    public bool checkNet()
    {
        return helper.HasNetworkConnection();
    }

    /// <summary>
    /// Same helper call as StopCapture.
    /// </summary>
    public void stopCapture()
    {
        helper.StopCapture();
    }

    /// <summary>
    /// Empties the registry without destroying any target GameObjects.
    /// </summary>
    public void unloadResource()
    {
        helper.UnloadResource();
        mMarkers.Clear();
    }

    /// <summary>
    /// Always returns 0; from E_Init the first call only moves to E_Tracking and tracking starts on
    /// the next call.
    /// </summary>
    public int update()
    {

        switch (state)
        {
            case EState.E_Init:

                state = EState.E_Tracking;

                break;
            case EState.E_Tracking:

                updateTracking();

                break;
            case EState.E_Lost:

                break;
            case EState.E_CameraNotOpened:
                break;

        }

        return 0;

    }
    public void match()
    {

        helper.Match();

    }

    public void reset()
    {

        helper.Reset();

    }

    public int getTrackStatus()
    {
        return helper.GetTrackingStatus();
    }

	public void addCurrentShapeImageTarget(ref int success, byte[] name, int tracking)
	{
		helper.AddShapeImageTarget(ref success, name, tracking);
	}

    // Update the rendering
    void updateTracking()
    {


        // The FOV is re-read each frame, so camera and quad size follow changes reported by the
        // engine.
        float fovX = 0, fovY = 0;
        helper.GetFOV(Screen.width, Screen.height, ref fov, ref fovX, ref fovY);



        this.isTracking = false;

        Camera.main.fieldOfView = fov * 180 / Mathf.PI;


        backGround.transform.localPosition = new Vector3(0, 0, Camera.main.farClipPlane - 10);
        fovY *= backGround.transform.localPosition.z;
        fovX *= backGround.transform.localPosition.z;

        bgscale = new Vector3(fovX, -fovY, 1);

        backGround.transform.localScale = bgscale;



        // Local that hides the field: -1 unless the helper writes it, and 1 means a pose is
        // available.
        int isTracking = -1;
        int sizeOfRows = 10;
        int[] rowStartPositions = new int[sizeOfRows];



        // -1 hides the background; 0 and 2 rotate it a quarter turn; 1 and any other value leave
        // it unrotated.
        int imageDetecting = -1;
        int width = externalTexture.width;
        int height = externalTexture.height;



        // Receives a NUL-terminated UTF-8 list of target names.
        byte[] markerNameBuffer = new byte[1024];

        // On mobile no pixel buffer is passed because the background draws from the external
        // textures; elsewhere the frame is copied into a pinned array.
        if (Application.isMobilePlatform)
        {
            helper.GetMatchResult(IntPtr.Zero, ref width, ref height, ref imageDetecting, vmMatrixData, markerNameBuffer, ref isTracking, rowStartPositions);
        }
        else
        {
            // Create a new array to store new frame
            // while creating texture, it's better to share the public array pool
            Color32[] pixelBuffer = new Color32[externalTexture.width * externalTexture.height];


            // Pinned so the garbage collector cannot move the array while the native side writes
            // into it; freed after the copy into the texture.
            var pixelBufferHandle = GCHandle.Alloc(pixelBuffer, GCHandleType.Pinned);
            helper.GetMatchResult(pixelBufferHandle.AddrOfPinnedObject(), ref width, ref height, ref imageDetecting, vmMatrixData, markerNameBuffer, ref isTracking, rowStartPositions);

            bgTexture1.SetPixels32(pixelBuffer);
            bgTexture1.Apply(false);
            backGround.GetComponent<Renderer>().material.mainTexture = bgTexture1;
 
            pixelBufferHandle.Free();
        }


        // Keeps the text before the first NUL, e.g. "a.jpg|200|100,b.jpg|300" splits into
        // "a.jpg|200|100" and "b.jpg|300".
        string tListStr = System.Text.Encoding.UTF8.GetString(markerNameBuffer).Split('\0')[0];

        //Split markerlist string
        string[] tList = tListStr.Split(',');
        char[] splitChar = { '|' };

        if (imageDetecting == -1)
        {
            backGround.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            backGround.GetComponent<Renderer>().enabled = true;
        }


        // Raw情況下 產生一個座標轉換
        Matrix4x4 TransAdjust = Matrix4x4.identity;


        // Apply the raw image rotation
        if (imageDetecting == 0 || imageDetecting == 2)
        {
           

            // Value 2 negates both scale axes, a half turn compared with value 0.
            if (imageDetecting == 0)
            {
                backGround.transform.localScale = bgscale;
            }
            else
            {
                backGround.transform.localScale = new Vector3(-bgscale.x, -bgscale.y, 1);
            }

            // Back camera turns the quad by -90 degrees, front camera by +90.
            int frontSign = -1;

            if (isFrontCamera)
            {
                frontSign = 1;

            }

            backGround.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90 * frontSign));

            Quaternion q = new Quaternion();
            // TransAdjust rotates poses the same way as the quad for 0 and the opposite way for 2;
            // e.g. back camera with value 2 gives a +90 degree Z rotation.
            if (imageDetecting == 0)
            {
                q.eulerAngles = new Vector3(0, 0, 90 * frontSign);
            }
            else
            {
                q.eulerAngles = new Vector3(0, 0, -90 * frontSign);
            }


            TransAdjust = Matrix4x4.TRS(new Vector3(0, 0, 0), q, new Vector3(1, 1, 1));


        }
        else
        {

            if (imageDetecting == 1)
            {
                backGround.transform.localScale = bgscale;
            }
            else
            {
                // Any value other than 1 flips the quad and rotates poses a half turn about Z.
                backGround.transform.localScale = new Vector3(-bgscale.x, -bgscale.y, 1);
                Quaternion q = new Quaternion();
                q.eulerAngles = new Vector3(0, 0, -180);
                TransAdjust = Matrix4x4.TRS(new Vector3(0, 0, 0), q, new Vector3(1, 1, 1));

            }

            backGround.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

        }

        // 主要是為了OpenGL坐標 => Unity坐標轉換 所以要翻轉Y
        Matrix4x4 imageSpace = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, -1, 1));





        // offset for tracking pose
        Matrix4x4 poseOffset = new Matrix4x4();



        // Markerless: while a pose is available, pose 0 is combined with the image adjustments and
        // inverted to place the camera, and three values from index 17 go to arbase as a point
        // with w = 1. UpdateTracking receives the raw status every frame, tracked or not.
        if (markerType == (int)PrineVikBase.EMarkerType.Markerless)
        {

            if (isTracking == 1)
            {
                //Update Camera view point base on matrix got from SDK


                Quaternion q1 = new Quaternion();

                q1.eulerAngles = new Vector3(-90, 0, 180);
                poseOffset = Matrix4x4.TRS(new Vector3(0, 0, 0), q1, new Vector3(1, 1, -1));


                Matrix4x4 unityPose = new Matrix4x4();
                PrineVikUtils.getMatrix(0, vmMatrixData, ref unityPose);


                Matrix4x4 transform = TransAdjust * imageSpace * unityPose * poseOffset;

                // Inverting turns the combined pose into the camera's placement, keeping the
                // tracked content at the world origin.
                transform = transform.inverse;



                Vector3 cameraPosition = PrineVikUtils.GetPosition(transform);
                Camera.main.transform.position = cameraPosition;
                Camera.main.transform.rotation = PrineVikUtils.GetRotation(transform);
                Camera.main.transform.localScale = PrineVikUtils.GetScale(transform);

                int dataIndex = 17;

                float x = (float)vmMatrixData[dataIndex++];
                float y = (float)vmMatrixData[dataIndex++];
                float z = (float)vmMatrixData[dataIndex++];




                Vector4 pos = new Vector4(x, y, z, 1);

                arbase.Set3DPos(pos);


                this.isTracking = true;


            }


           

          

            arbase.UpdateTracking(isTracking);

        }
        // end of markerless tracking.


        else if (markerType == (int)PrineVikBase.EMarkerType.ImageExtension)
        {

            foreach (KeyValuePair<string, MarkerMap> m in mMarkers)
            {
                m.Value.find = false;

            }

            if (isTracking == 1)
            {
                this.isTracking = true;


                for (int i = 0; i < tList.Length; ++i)
                {
                    Matrix4x4 unityPose = new Matrix4x4();
                    PrineVikUtils.getMatrix(0, vmMatrixData, ref unityPose);

                    foreach (KeyValuePair<string, MarkerMap> m in mMarkers)
                    {

                        if (string.Equals(m.Key.Trim(), tList[i].Trim()))
                        {
                            // A match without a GameObject ends the search for this name before
                            // find is set, so that marker is deactivated.
                            if (m.Value.gameObject == null)
                            {
                                break;
                            }

                            m.Value.find = true;

                            //First add a rotation to align with unity space
                            Quaternion q1 = new Quaternion();
                            q1.eulerAngles = new Vector3(-90, 0, 180);

                            poseOffset = Matrix4x4.TRS(new Vector3(0, 0, 0), q1, new Vector3(1, 1, -1));

                            Matrix4x4 transform = TransAdjust * imageSpace * unityPose * poseOffset;

                            transform = transform.inverse;

                            Vector3 cameraPosition = PrineVikUtils.GetPosition(transform);
                            Camera.main.transform.position = cameraPosition;
                            Camera.main.transform.rotation = PrineVikUtils.GetRotation(transform);
                            Camera.main.transform.localScale = PrineVikUtils.GetScale(transform);

                            // Update the pose of plane target
                            int index = 17;

                            Matrix4x4 glMatrix = new Matrix4x4();
                            // Values from index 17 onward fill a 3x3 rotation row by row, then the
                            // next three fill the translation column.
                            glMatrix.m00 = (float)vmMatrixData[index++];
                            glMatrix.m01 = (float)vmMatrixData[index++];
                            glMatrix.m02 = (float)vmMatrixData[index++];
                            glMatrix.m10 = (float)vmMatrixData[index++];
                            glMatrix.m11 = (float)vmMatrixData[index++];
                            glMatrix.m12 = (float)vmMatrixData[index++];
                            glMatrix.m20 = (float)vmMatrixData[index++];
                            glMatrix.m21 = (float)vmMatrixData[index++];
                            glMatrix.m22 = (float)vmMatrixData[index++];
                            glMatrix.m30 = 0f;
                            glMatrix.m31 = 0f;
                            glMatrix.m32 = 0f;
                            glMatrix.m33 = 1f;

                            float x = (float)vmMatrixData[index++];
                            float y = (float)vmMatrixData[index++];
                            float z = (float)vmMatrixData[index++];
                            glMatrix.m03 = x;
                            glMatrix.m13 = y;
                            glMatrix.m23 = z;

                            q1.eulerAngles = new Vector3(90, 0, 0);


                            Matrix4x4 glMatrix2 = Matrix4x4.TRS(new Vector3(0, 0, 0), q1, new Vector3(1, 1, 1));

                            // Undoes the camera-side offset and Y flip and adds a 90 degree X
                            // turn, giving the target's pose in Unity space.
                            glMatrix = poseOffset.inverse * glMatrix * imageSpace.inverse * glMatrix2;


                            m.Value.gameObject.transform.localPosition = PrineVikUtils.GetPosition(glMatrix);
                            m.Value.gameObject.transform.rotation = PrineVikUtils.GetRotation(glMatrix);

                            break;
                        }
                    }

                }


            }

            // Now active the game object
            foreach (KeyValuePair<string, MarkerMap> m in mMarkers)
            {
                // Every registered marker is updated, so targets not seen this frame are hidden.
                m.Value.marker.SetActive(m.Value.find);

            }








        }
        else if (markerType == (int)PrineVikBase.EMarkerType.Image)
        {
            // Image: the pose offset mirrors Z for the back camera only.
            Quaternion q1 = new Quaternion();
            q1.eulerAngles = new Vector3(-90, 0, 0);
            if (isFrontCamera)
            {
                poseOffset = Matrix4x4.TRS(new Vector3(0, 0, 0), q1, new Vector3(1, 1, 1));
            }
            else
            {
                poseOffset = Matrix4x4.TRS(new Vector3(0, 0, 0), q1, new Vector3(1, 1, -1));
            }

            bool isInitTransform = false;
            Matrix4x4 firstMarkerPose = Matrix4x4.identity;

            foreach (KeyValuePair<string, MarkerMap> m in mMarkers)
            {
                m.Value.find = false;

            }
            // Entry i of the name list pairs with pose i in vmMatrixData.
            int markerCount = tList.Length;

            for (int i = 0; i < markerCount; ++i)
            {
                Matrix4x4 unityPose = new Matrix4x4();
                PrineVikUtils.getMatrix(i, vmMatrixData, ref unityPose);


                foreach (KeyValuePair<string, MarkerMap> m in mMarkers)
                {


                    string[] tListStrArr = tList[i].Split(splitChar);
                    // Entries need "name|width" at least; height is optional and stays -1 when
                    // absent, and an unparsable number becomes 0, e.g. "cup|200" gives Size (200,
                    // -1).
                    if (tListStrArr.Length >= 2)
                    {
                        string markerTargetName = tListStrArr[0];
                        int targetWidth = -1;
                        int targetHeight = -1;
                        int.TryParse(tListStrArr[1], out targetWidth);
                        if (tListStrArr.Length > 2)
                            int.TryParse(tListStrArr[2], out targetHeight);
                        if (string.Equals(m.Key.Trim(), markerTargetName.Trim()))
                        {
                            m.Value.marker.Size = new Vector2(targetWidth, targetHeight);

                            m.Value.find = true;
                            this.isTracking = true;


                            if (m.Value.gameObject != null)
                            {
                                // The first matched entry with a GameObject, in list order,
                                // anchors the scene: the camera is placed from its inverted pose
                                // and the object sits at the origin.
                                if (isInitTransform == false)
                                {
                                    isInitTransform = true;

                                    unityPose = TransAdjust * imageSpace * unityPose * poseOffset;
                                    firstMarkerPose = unityPose;

                                    Matrix4x4 mr = unityPose.inverse;
                                    Vector3 position = PrineVikUtils.GetPosition(mr);
                                    Camera.main.transform.position = position;

                                    Camera.main.transform.rotation = PrineVikUtils.GetRotation(mr);





                                    m.Value.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                                    m.Value.gameObject.transform.eulerAngles = new Vector3(0, 0, 0);


                                }
                                else
                                {

                                   
                                    unityPose = TransAdjust * imageSpace * unityPose * poseOffset;
                                    // Later targets are posed relative to the anchor target.
                                    unityPose = firstMarkerPose.inverse * unityPose;


                                    Vector3 position = PrineVikUtils.GetPosition(unityPose);

                                    m.Value.gameObject.transform.localPosition = position;
                                    m.Value.gameObject.transform.localRotation = PrineVikUtils.GetRotation(unityPose);

                                }



                                // Update the scale of target
                                float scaleX = 1;
                                float scaleY = 1;
                                float scaleZ = 1;

                                // Front camera negates Z and mirroring negates X.
                                if (isFrontCamera)
                                    scaleZ *= -1f;

                                if (isCameraMirror)
                                    scaleX *= -1f;

                                m.Value.gameObject.transform.localScale = new Vector3(scaleX, scaleY, scaleZ);

                            }



                            break;
                        }
                    }
                }

            }

            foreach (KeyValuePair<string, MarkerMap> m in mMarkers)
            {
                m.Value.marker.SetActive(m.Value.find);

            }

        }


        //Make sure the camera is always facing towards the right direction





        float cameraScaleX = 1;
        float cameraScaleY = 1;
        float cameraScaleZ = 1;


        if (isFrontCamera)
            cameraScaleX *= -1;




        Camera.main.transform.localScale = new Vector3(cameraScaleX, cameraScaleY, cameraScaleZ);


    }

    public bool ARTracking
    {
        get
        {
            return isTracking;
        }
    }

    /// <summary>
    /// The strings are extracted only when cloudCode is 0, each taking the text before its first
    /// NUL; the helper's byte array is returned as is.
    /// </summary>
    public byte[] getCloudInfo(ref PrineVikCloudData mPrineVikCloudData)
    {
        char[] splitChar = { '\0' };

        byte[] url = new byte[1024];
        byte[] name = new byte[1204];
        byte[] metadata = new byte[1024];

        byte[] boolRet = helper.GetNewCloudTarget(ref mPrineVikCloudData.cloudCode, url, name, metadata, ref mPrineVikCloudData.width, ref mPrineVikCloudData.height);

        if (mPrineVikCloudData.cloudCode == 0)
        {

            string tListStr = System.Text.Encoding.UTF8.GetString(url);
            string[] tList = tListStr.Split(splitChar);
            if (tList.Length > 0)
            {
                mPrineVikCloudData.url = tList[0];
            }
            else
            {
                mPrineVikCloudData.url = string.Empty;
            }



            tListStr = System.Text.Encoding.UTF8.GetString(name);
            tList = tListStr.Split(splitChar);
            if (tList.Length > 0)
            {
                mPrineVikCloudData.name = tList[0];
            }
            else
            {
                mPrineVikCloudData.name = string.Empty;
            }


            tListStr = System.Text.Encoding.UTF8.GetString(metadata);
            tList = tListStr.Split(splitChar);
            if (tList.Length > 0)
            {
                mPrineVikCloudData.metadata = tList[0];
            }
            else
            {
                mPrineVikCloudData.metadata = string.Empty;
            }


        }

        return boolRet;

    }

    public void setUser(string accessKey, string secretKey, bool useCloud, Uri uri)
    {


        // With cloud use and a URI, host, port and path are passed separately, e.g. port 8443 and
        // path "/api"; otherwise the endpoint is empty and port 0.
        if (useCloud && uri != null)
        {
            helper.SetUser(accessKey, secretKey, 1 ,1, uri.Host, uri.Port, uri.AbsolutePath);
        }
        else
        {
            helper.SetUser(accessKey, secretKey, useCloud? 1:0, 0, "", 0, "");
        }

    

    }

    void useExtensionTracking(bool use)
    {
        helper.EnabledExtensionTracking(use);
    }
    /// <summary>
    /// 加入追蹤圖.
    /// </summary>
    /// <param name="marker">The marker to track.</param>
    public void addTargetNew( IMarker marker)
    {

        // A marker that is a Component brings its own GameObject; any other marker is registered
        // without one.
        if (marker is Component)
        {
            GameObject ownerObject = ((Component)marker).gameObject;
            addTargetNew(marker, ownerObject);
        }
        else
        {
            addTargetNew(marker, null);
        }
    }

    public void addTargetNew(IMarker marker, GameObject ownerObject)
    {


        string path = marker.GetPath();
		// Only an exact lowercase ".jpg" extension loads as an image; ".JPG", ".png" or anything
		// else is sent as a binary target.
		if (System.IO.Path.GetExtension(path) == ".jpg")
        {
            helper.AddImageTarget(path, (int)marker.storageType, marker.GetWidth());
        }
		else
		{
			helper.AddImageBinaryTarget(path, marker.GetWidth());
		}




        // 避免target名稱都一樣
        if (!isMarkerExist(path))
        {
            MarkerMap map = new MarkerMap();
            map.gameObject = ownerObject;
            map.marker = marker;
            mMarkers.Add(path, map);
        }

    }

    /// <summary>
    /// All markers get a null GameObject, unlike the single-marker overload, which takes it from
    /// the component.
    /// </summary>
    public void addTargets(List<IMarker> markerList)
    {
        addTargets(markerList, null);
    }
    public void addTargets(List<IMarker> markerList, GameObject ownerObject)
    {
        // The same owner object is shared by every marker in the list, and targets are finalized
        // once after the loop.
        foreach (IMarker marker in markerList)
        {
            addTargetNew(marker, ownerObject);
        }

        helper.FinishAddImageTargets();


    }

	/// <summary>
	/// Finalizes targets added one at a time with addTargetNew.
	/// </summary>
	public void FinishAddImageTarget()
	{
		helper.FinishAddImageTargets();
	}

    public void saveImageTargetDescriptor(string path)
    {
        helper.saveImageTargetDescriptor(path);
    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException from the dictionary indexer before anything is
    /// removed; otherwise the object is destroyed, then the entry and the native target are
    /// removed.
    /// </summary>
    public void removeTarget(string targetName)
    {
        GameObject.DestroyImmediate(mMarkers[targetName].gameObject);
        mMarkers.Remove(targetName);
        helper.RemoveImageTarget(targetName);
    }

    public  void startMarkerlessTracking()
    {
      
        helper.StartMarkerlessTracking(ref markerlessErrorCode);
        isReplaceObject = 1;
    }


    /// <summary>
    /// Also reports status -1 to arbase so it treats tracking as lost.
    /// </summary>
    public void resetMarkerless()
    {
        helper.ResetMarkerless(ref markerlessErrorCode);
        isReplaceObject = 1;
        arbase.UpdateTracking(-1);
    }

    public void startProfile()
    {
        helper.StartProfile();
    }
    public void stopProfile()
    {
        helper.StopProfile();
    }

    /// <summary>
    /// The stored flag affects the X scale of image-mode targets; the helper applies mirroring on
    /// the native side.
    /// </summary>
    public void SetCameraMirror(bool isMirror)
    {
        this.isCameraMirror = isMirror;
        helper.SetCameraMirror(isMirror);

    }

    /// <summary>
    /// The helper reports its outcome through result.
    /// </summary>
    public void setAPPKey(string appKey, ref int result)
    {
        helper.SetAPPKey(appKey, ref result);
    }

}
