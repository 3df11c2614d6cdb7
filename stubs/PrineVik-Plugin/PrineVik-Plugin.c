/*
 * Stand-in for the native AR engine "PrineVik-Plugin" (camera, recognition, tracking, cloud,
 * video player, recorder). Not the maker's engine: it exports only the functions that the SDK
 * calls, and plays a camera feed from a text file instead of a camera.
 *
 * The feed: the file named by the environment variable PRINEVIK_CAMERA, read when the camera
 * opens. Lines starting with '#' are comments. An optional header line
 *     camera WIDTH HEIGHT FOV          frame size in pixels, vertical field of view in degrees
 * (default: camera 640 480 60), then one line a frame, fields apart by spaces:
 *     RRGGBBAA FLIP STATE TARGETS LIGHT [POSE...]
 * RRGGBBAA  the picture's colour, every pixel of the frame
 * FLIP      the image orientation handed to the SDK (0..3)
 * STATE     tracking state (1 tracking, 0 lost, -1 none)
 * TARGETS   the targets in view, name|width|height,... (name = the image's file name), or -
 * LIGHT     the light estimate
 * POSE      numbers written into the matrix buffer from index 0 (16 a target pose; the
 *           markerless point and the extension matrices from index 17)
 * Frames advance one per _getMatchResult while capturing; after the last line the camera holds it.
 */
#include <arpa/inet.h>
#include <ifaddrs.h>
#include <math.h>
#include <net/if.h>
#include <netdb.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

#define MAX_TARGETS 64
#define MAX_FRAMES 4096

typedef void (*NativeCallback)(const char *code, const char *message);

static int mode, trackMax, mirror, extensionTracking, shapeMatchLevel;
static int opened, capturing;
static int frameWidth = 640, frameHeight = 480;
static double fovDegrees = 60;
static char *frames[MAX_FRAMES];
static int frameCount, frameIndex;
static int lastState = -1;
static float lastLight;
static char targets[MAX_TARGETS][512];
static int targetCount;
static int cloudUser, cloudCode = -1;
static NativeCallback nativeCallback;
static void *debugLog;

static const char *baseName(const char *path)
{
    const char *slash = strrchr(path, '/');
    return slash ? slash + 1 : path;
}

static int findTarget(const char *name)
{
    for (int i = 0; i < targetCount; i++)
        if (strcmp(targets[i], name) == 0 || strcmp(baseName(targets[i]), name) == 0)
            return i;
    return -1;
}

static int registerTarget(const char *path)
{
    if (findTarget(path) < 0 && targetCount < MAX_TARGETS)
        snprintf(targets[targetCount++], sizeof targets[0], "%s", path);
    return 1;
}

/* ---- library and camera ---- */

void _initLibrary(int type, int trackmax, int isMirror, float sceneScale, int focusMode)
{
    mode = type;
    trackMax = trackmax;
    mirror = isMirror;
    capturing = frameIndex = 0;
    lastState = -1;
}

void _openCamera(int cameraIndex, int *isOpened)
{
    const char *path = getenv("PRINEVIK_CAMERA");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[8192];
    *isOpened = opened = f != NULL;
    if (!f)
        return;
    for (int i = 0; i < frameCount; i++)
        free(frames[i]);
    frameCount = 0;
    while (fgets(line, sizeof line, f) && frameCount < MAX_FRAMES)
    {
        if (line[0] == '#' || strspn(line, " \t\r\n") == strlen(line))
            continue;
        if (sscanf(line, "camera %d %d %lf", &frameWidth, &frameHeight, &fovDegrees) == 3)
            continue;
        frames[frameCount++] = strdup(line);
    }
    fclose(f);
    if (frameIndex >= frameCount)
        frameIndex = 0;
}

void _closeCamera(void) { opened = 0; }
void _startCapture(void) { capturing = 1; }
void _stopCapture(void) { capturing = 0; }
void _match(void) {}
void _reset(void) { lastState = 0; }

void _initBGTexture(int *textureY, int *textureCbCr, int *width, int *height)
{
    *width = frameWidth;
    *height = frameHeight;
}

void _getFOV(int width, int height, float *fov, float *scalex, float *scaley)
{
    *fov = (float)(fovDegrees * M_PI / 180.0);
    *scaley = (float)(2 * tan(*fov / 2));
    *scalex = *scaley * frameWidth / frameHeight;
}

void _getMatchResult(unsigned char *frame, int *width, int *height, int *flip,
                     double *matrix, char *markers, int *mainMarker, int *scores)
{
    char colour[16], list[4096], *save = NULL;
    unsigned int rgba = 0;
    int n = 0;
    markers[0] = 0;
    *flip = -1;
    *mainMarker = -1;
    if (!opened || !capturing || frameCount == 0)
        return;
    char *line = frames[frameIndex];
    if (frameIndex < frameCount - 1)
        frameIndex++;
    if (sscanf(line, "%15s %d %d %4095s %f %n", colour, flip, mainMarker, list, &lastLight, &n) < 5)
        return;
    lastState = *mainMarker;
    char *p = line + n, *end;
    for (int i = 0; i < 160; i++, p = end)
    {
        double v = strtod(p, &end);
        if (end == p)
            break;
        matrix[i] = v;
    }
    *width = frameWidth;
    *height = frameHeight;
    sscanf(colour, "%8x", &rgba);
    for (int i = 0; frame && i < frameWidth * frameHeight; i++)
    {
        frame[i * 4] = rgba >> 24;
        frame[i * 4 + 1] = rgba >> 16;
        frame[i * 4 + 2] = rgba >> 8;
        frame[i * 4 + 3] = rgba;
    }
    /* only registered targets are reported, as the SDK registered them */
    for (char *item = strtok_r(list, ",", &save); item; item = strtok_r(NULL, ",", &save))
    {
        char name[512];
        int w = 0, h = 0, t;
        if (strcmp(item, "-") == 0 || sscanf(item, "%511[^|]|%d|%d", name, &w, &h) < 1 || (t = findTarget(name)) < 0)
            continue;
        size_t len = strlen(markers);
        if (mode == 2)
            snprintf(markers + len, 1024 - len, "%s,", targets[t]);
        else
            snprintf(markers + len, 1024 - len, "%s|%d|%d,", targets[t], w, h);
    }
}

void _getTrackStatus(int *status) { status[0] = lastState; }
void _environmentalLight(float *intensity) { *intensity = lastLight; }
void setMirror(int isMirror) { mirror = isMirror; }
void _setDebugLog(void *fp) { debugLog = fp; }
void _setShapeMatchLevel(int lvl) { shapeMatchLevel = lvl; }

int _useExtensionTracking(int use)
{
    extensionTracking = use;
    return 1;
}

/* a network connection: any interface but loopback that is up and has an address */
int _checkNet(void)
{
    struct ifaddrs *list, *i;
    int up = 0;
    if (getifaddrs(&list) != 0)
        return 0;
    for (i = list; i; i = i->ifa_next)
        if (i->ifa_addr && (i->ifa_flags & IFF_UP) && !(i->ifa_flags & IFF_LOOPBACK)
            && (i->ifa_addr->sa_family == AF_INET || i->ifa_addr->sa_family == AF_INET6))
            up = 1;
    freeifaddrs(list);
    return up;
}

/* ---- targets ---- */

int _addTarget(const char *path, int pathType, float width)
{
    return access(path, R_OK) == 0 && registerTarget(path);
}

int _addBinaryTarget(const char *path, float width)
{
    return _addTarget(path, 1, width);
}

int _finishAddTarget(void) { return 1; }

int _removeImageTarget(const char *name)
{
    int t = findTarget(name);
    if (t < 0)
        return 0;
    memmove(targets[t], targets[t + 1], (size_t)(--targetCount - t) * sizeof targets[0]);
    return 1;
}

void _unloadResource(void) { targetCount = 0; }

void _addCurrentShapeImageTarget(int *success, const char *name, int tracking)
{
    *success = opened && capturing && registerTarget(name);
}

void _saveImageTargetDescriptor(const char *path)
{
    FILE *f = fopen(path, "w");
    if (!f)
        return;
    for (int i = 0; i < targetCount; i++)
        fprintf(f, "%s\n", targets[i]);
    fclose(f);
}

void _startMarkerlessTracking(int *errorCode) { *errorCode = opened && mode == 1 ? 0 : 1; }
void _resetMarkerless(int *errorCode) { _startMarkerlessTracking(errorCode); }

/* ---- licence and cloud: no key is ever accepted ---- */

void _setAPPKey(const char *appkey, int *result) { *result = 0; }

static int canConnect(const char *host, int port)
{
    struct addrinfo hints = {0}, *res;
    char service[16];
    int ok = 0;
    hints.ai_socktype = SOCK_STREAM;
    snprintf(service, sizeof service, "%d", port);
    if (getaddrinfo(host, service, &hints, &res) != 0)
        return 0;
    int s = socket(res->ai_family, res->ai_socktype, res->ai_protocol);
    if (s >= 0)
    {
        ok = connect(s, res->ai_addr, res->ai_addrlen) == 0;
        close(s);
    }
    freeaddrinfo(res);
    return ok;
}

void _setUser(const char *accessKey, const char *secretKey, int useCloud, int privacy,
              const char *ip, int port, const char *api)
{
    cloudUser = useCloud;
    cloudCode = privacy && !canConnect(ip, port) ? 999 : 401;
}

void *_getNewCloudTarget(int *newTarget, int *width, int *height, int *size, int *imgType,
                         char *urls, char *names, char *metadata)
{
    *newTarget = cloudUser ? cloudCode : -1;
    *size = 0;
    return NULL;
}

/* ---- Android ---- */

void _setNativeCallback(NativeCallback callback) { nativeCallback = callback; }

/* the stand-in device keeps the permissions granted to the app in its working folder */
void _checkPermission(const char *name, int *pass)
{
    FILE *f = fopen("permissions.granted", "r");
    char line[256];
    *pass = 0;
    while (f && fgets(line, sizeof line, f))
        if (line[strcspn(line, "\n")] = 0, strcmp(line, name) == 0)
            *pass = 1;
    if (f)
        fclose(f);
}

void _requestPermission(const char *name)
{
    int pass;
    FILE *f;
    _checkPermission(name, &pass);
    if (!pass && (f = fopen("permissions.granted", "a")))
    {
        fprintf(f, "%s\n", name);
        fclose(f);
    }
    if (nativeCallback)
        nativeCallback("PERMISSION_GRANTED", name);
}

/* ---- video player: reads the MP4 header; the clock moves the play position ---- */

enum { NOT_READY = 0, READY = 1, PLAYING = 2, PAUSED = 3, END = 4, STOPPED = 5, ERROR = 6 };
static int videoState = NOT_READY, videoWidth, videoHeight, videoAutoPlay = 1;
static double videoDuration, videoPosition, videoStarted;
static float videoVolume = 1;

static double now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

static unsigned long long readBE(const unsigned char *p, int bytes)
{
    unsigned long long v = 0;
    while (bytes--)
        v = v << 8 | *p++;
    return v;
}

/* walks the boxes of [p, end): mvhd gives the duration, the first tkhd with a size the picture */
static void readBoxes(const unsigned char *p, const unsigned char *end)
{
    while (end - p >= 8)
    {
        unsigned long long size = readBE(p, 4);
        int header = 8;
        if (size == 1 && end - p >= 16)
            size = readBE(p + 8, 8), header = 16;
        else if (size == 0)
            size = (unsigned long long)(end - p);
        if (size < (unsigned long long)header || size > (unsigned long long)(end - p))
            return;
        const unsigned char *body = p + header;
        int v1 = body[0] == 1;
        if (memcmp(p + 4, "moov", 4) == 0 || memcmp(p + 4, "trak", 4) == 0)
            readBoxes(body, p + size);
        else if (memcmp(p + 4, "mvhd", 4) == 0 && size >= (v1 ? 40u : 28u))
        {
            double scale = (double)readBE(body + (v1 ? 20 : 12), 4);
            if (scale > 0)
                videoDuration = readBE(body + (v1 ? 24 : 16), v1 ? 8 : 4) / scale;
        }
        else if (memcmp(p + 4, "tkhd", 4) == 0 && size >= (v1 ? 100u : 88u) && videoWidth == 0)
        {
            const unsigned char *dims = body + (v1 ? 88 : 76);
            videoWidth = (int)(readBE(dims, 4) >> 16);
            videoHeight = (int)(readBE(dims + 4, 4) >> 16);
        }
        p += size;
    }
}

static double position(void)
{
    double pos = videoPosition + (videoState == PLAYING ? now() - videoStarted : 0);
    return pos < videoDuration ? pos : videoDuration;
}

static void videoUpdate(void)
{
    if (videoState == PLAYING && position() >= videoDuration)
    {
        videoPosition = videoDuration;
        videoState = END;
    }
}

void _videoSetVideoURL(const char *path)
{
    FILE *f = fopen(path, "rb");
    unsigned char *data = NULL;
    long size = 0;
    videoWidth = videoHeight = 0;
    videoDuration = videoPosition = 0;
    if (f && fseek(f, 0, SEEK_END) == 0 && (size = ftell(f)) > 0 && (data = malloc(size)))
    {
        rewind(f);
        if (fread(data, 1, size, f) == (size_t)size)
            readBoxes(data, data + size);
    }
    if (f)
        fclose(f);
    free(data);
    videoState = videoDuration > 0 && videoWidth > 0 ? READY : ERROR;
}

void _videoPlay(void)
{
    if (videoState == NOT_READY || videoState == ERROR || videoState == PLAYING)
        return;
    if (videoState == END)
        videoPosition = 0;
    videoStarted = now();
    videoState = PLAYING;
}

void _videoPause(void)
{
    videoUpdate();
    if (videoState != PLAYING)
        return;
    videoPosition = position();
    videoState = PAUSED;
}

void _vedioSeekTo(float pos)
{
    videoPosition = pos < 0 ? 0 : pos < videoDuration ? pos : videoDuration;
    videoStarted = now();
}

void _videoOnExit(void)
{
    videoState = NOT_READY;
    videoPosition = 0;
}

int _videoGetStatus(void) { videoUpdate(); return videoState; }
int _videoGetDuration(void) { return (int)(videoDuration * 1000); }
int _videoGetCurrentPosition(void) { return (int)(position() * 1000); }
int _videoGetVideoWidth(void) { return videoWidth; }
int _videoGetVideoHeight(void) { return videoHeight; }
int _videoUpdateVideoTexture(int nativeTextureID) { videoUpdate(); return videoState == PLAYING; }
int _videoIsPlaying(void) { videoUpdate(); return videoState == PLAYING; }
void _videoSetVolume(float volume) { videoVolume = volume; }
float _videoGetVolume(void) { return videoVolume; }
void _videoSetAutoPlay(int b) { videoAutoPlay = b; }
int _videoGetAutoPlay(void) { return videoAutoPlay; }

/* ---- recorder: the file is made at start and finished with the frame count at stop ---- */

static FILE *recording;
static int recordWidth, recordHeight, recordRate, recordFrames;

void _initCapturing(int width, int height, int rate, int textureId)
{
    recordWidth = width;
    recordHeight = height;
    recordRate = rate;
}

void _startCapturing(const char *name)
{
    recording = fopen(name, "wb");
    recordFrames = 0;
}

void _captureFrame(int textureID)
{
    if (recording)
        recordFrames++;
}

void _stopCapturing(void)
{
    if (!recording)
        return;
    fprintf(recording, "PrineVik stand-in recording: %d frames %dx%d at %d fps\n", recordFrames, recordWidth, recordHeight, recordRate);
    fclose(recording);
    recording = NULL;
}
