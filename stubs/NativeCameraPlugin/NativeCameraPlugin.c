/* Stand-in for the native camera plugin NativeCameraPlugin (a device plugin, not rebuilt): the
 * functions it exports, which the app's Android bridge (AndroidNativeCameraBrige) calls. Each one
 * hands on to the C# stand-in (NativeCameraPlugin.cs), which binds its functions here with
 * nativecamera_bind when the player starts; an unbound function answers 0. Built into
 * libNativeCameraPlugin.so by Stubs.csproj. */
#include <stddef.h>

enum
{
    GET_NATIVE_TEXTURE_ID,
    GET_TEXTURE_CHANGED,
    SET_CAMERA_PREVIEW_SIZE,
    GET_PREVIEW_SIZE_WIDTH,
    GET_PREVIEW_SIZE_HEIGHT,
    GET_SENSOR_ORIENTATION,
    SET_FACE_DETECTION,
    SET_FACE_DETECTION_POINT,
    SET_FACE_DETECTION_OVERSCAN,
    IS_INITIALIZED,
    IS_POINTING_HEAD,
    START_CAMERA,
    UPDATE_TEXTURE,
    PAUSE_CAMERA,
    RESUME_CAMERA,
    CLOSE_CAMERA,
    GET_STATS,
    SET_LIGHT_ESTIMATION,
    GET_CAMERA_LUMINANCE,
    SET_READ_BRIGHTNESS,
    GET_BRIGHTNESS,
    SLOTS
};

static void *bound[SLOTS];

typedef int (*int_fn)(void);
typedef float (*float_fn)(void);
typedef void (*void_fn)(void);
typedef void (*int_arg_fn)(int);
typedef void (*int_int_fn)(int, int);
typedef void (*float_float_fn)(float, float);
typedef char *(*string_fn)(void);

void nativecamera_bind(int slot, void *function)
{
    if (slot >= 0 && slot < SLOTS)
        bound[slot] = function;
}

static int call_int(int slot) { return bound[slot] ? ((int_fn)bound[slot])() : 0; }
static float call_float(int slot) { return bound[slot] ? ((float_fn)bound[slot])() : 0.0f; }
static void call_void(int slot) { if (bound[slot]) ((void_fn)bound[slot])(); }
static void call_int_arg(int slot, int a) { if (bound[slot]) ((int_arg_fn)bound[slot])(a); }

int getNativeTextureId(void) { return call_int(GET_NATIVE_TEXTURE_ID); }
int getTextureChanged(void) { return call_int(GET_TEXTURE_CHANGED); }
void setCameraPreviewSize(int width, int height) { if (bound[SET_CAMERA_PREVIEW_SIZE]) ((int_int_fn)bound[SET_CAMERA_PREVIEW_SIZE])(width, height); }
int getPreviewSizeWidth(void) { return call_int(GET_PREVIEW_SIZE_WIDTH); }
int getPreviewSizeHeight(void) { return call_int(GET_PREVIEW_SIZE_HEIGHT); }
int getSensorOrientation(void) { return call_int(GET_SENSOR_ORIENTATION); }
void setFaceDetection(int builtIn, int vision) { if (bound[SET_FACE_DETECTION]) ((int_int_fn)bound[SET_FACE_DETECTION])(builtIn, vision); }
void setFaceDetectionPoint(float x, float y) { if (bound[SET_FACE_DETECTION_POINT]) ((float_float_fn)bound[SET_FACE_DETECTION_POINT])(x, y); }
void setFaceDetectionOverscan(int overscan) { call_int_arg(SET_FACE_DETECTION_OVERSCAN, overscan); }
int isInitialized(void) { return call_int(IS_INITIALIZED); }
int isPointingHead(void) { return call_int(IS_POINTING_HEAD); }
void pauseCamera(void) { call_void(PAUSE_CAMERA); }
void resumeCamera(void) { call_void(RESUME_CAMERA); }
void closeCamera(void) { call_void(CLOSE_CAMERA); }
/* The caller frees the text (the C# stand-in allocates it with the C allocator). */
char *getStats(void) { return bound[GET_STATS] ? ((string_fn)bound[GET_STATS])() : NULL; }
void setLightEstimation(int enable) { call_int_arg(SET_LIGHT_ESTIMATION, enable); }
float getCameraLuminance(void) { return call_float(GET_CAMERA_LUMINANCE); }
void setReadBrightness(int enable) { call_int_arg(SET_READ_BRIGHTNESS, enable); }
float getBrightness(void) { return call_float(GET_BRIGHTNESS); }

/* The render events Unity runs on its render thread (GL.IssuePluginEvent). */
static void start_camera_event(int eventId) { call_int_arg(START_CAMERA, eventId); }
static void update_texture_event(int eventId) { call_int_arg(UPDATE_TEXTURE, eventId); }

void *GetStartCameraFunc(void) { return (void *)start_camera_event; }
void *GetUpdateTextureFunc(void) { return (void *)update_texture_event; }
