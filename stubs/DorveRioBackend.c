/*
 * Stand-in for the maker's native backend DorveRioBackend.dll, which drives the FileCam virtual
 * camera, the capture devices and media playback. None of these is on this machine, so the
 * hardware is a folder named by DORVERIO_STUB_DIR:
 *   video-devices, audio-devices  one capture device name a line;
 *   camera-in-use                 exists while an external application has the virtual camera open.
 * Media files are probed with FFmpeg's libavformat and played by a clock in real time. What the
 * virtual camera would carry is told on stderr, one line each.
 * Built as libDorveRioBackend.so, which Mono loads for DllImport("DorveRioBackend.dll").
 */
#include <libavcodec/avcodec.h>
#include <libavformat/avformat.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define NAME_LEN 128 /* Backend.IntPtrToString copies 120 bytes */
#define MAX_DEVICES 32
#define NONE 0xffffffffu

typedef void (*disconnect_callback)(void);

typedef struct {
    char names[MAX_DEVICES][NAME_LEN];
    unsigned count;
} device_list;

static device_list video_devices, audio_devices;
static int live;

static pthread_mutex_t watch_lock = PTHREAD_MUTEX_INITIALIZER;
static disconnect_callback on_disconnect;
static int watching;
static unsigned watch_generation;

static int file_loaded, file_playing;
static long long file_length_ms, file_base_ms, file_started_ms;

static void stub_path(char *out, size_t size, const char *name)
{
    const char *dir = getenv("DORVERIO_STUB_DIR");
    snprintf(out, size, "%s/%s", dir ? dir : ".", name);
}

static int camera_in_use(void)
{
    char path[4096];
    stub_path(path, sizeof path, "camera-in-use");
    return access(path, F_OK) == 0;
}

static void read_devices(const char *name, device_list *list)
{
    char path[4096], line[1024];
    FILE *f;
    stub_path(path, sizeof path, name);
    list->count = 0;
    if (!(f = fopen(path, "r")))
        return;
    while (list->count < MAX_DEVICES && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0])
            snprintf(list->names[list->count++], NAME_LEN, "%s", line);
    }
    fclose(f);
}

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

static long long file_position_ms(void)
{
    long long pos = file_base_ms + (file_playing ? now_ms() - file_started_ms : 0);
    return pos < file_length_ms ? pos : file_length_ms;
}

static void say(const char *what)
{
    long long s = file_position_ms() / 1000;
    fprintf(stderr, "FileCam: %s at %lld:%02lld\n", what, s / 60, s % 60);
}

/* Waits for camera-in-use to go, then signals the disconnect once, from this thread. */
static void *watch_camera(void *arg)
{
    unsigned generation = (unsigned)(size_t)arg;
    for (;;) {
        disconnect_callback callback;
        usleep(500000);
        pthread_mutex_lock(&watch_lock);
        if (generation != watch_generation) {
            pthread_mutex_unlock(&watch_lock);
            return NULL;
        }
        if (camera_in_use()) {
            pthread_mutex_unlock(&watch_lock);
            continue;
        }
        watching = 0;
        watch_generation++;
        callback = on_disconnect;
        pthread_mutex_unlock(&watch_lock);
        if (callback)
            callback();
        return NULL;
    }
}

int FCCon_Connect(void)
{
    pthread_t thread;
    if (!camera_in_use())
        return 1;
    pthread_mutex_lock(&watch_lock);
    if (!watching && pthread_create(&thread, NULL, watch_camera, (void *)(size_t)watch_generation) == 0) {
        pthread_detach(thread);
        watching = 1;
    }
    pthread_mutex_unlock(&watch_lock);
    return 0;
}

void FCCon_Disconnect(void)
{
    pthread_mutex_lock(&watch_lock);
    watching = 0;
    watch_generation++;
    pthread_mutex_unlock(&watch_lock);
}

void FCCon_SetDisconnectCallback(disconnect_callback callback)
{
    pthread_mutex_lock(&watch_lock);
    on_disconnect = callback;
    pthread_mutex_unlock(&watch_lock);
}

int FCCon_ScanAVDevices(void)
{
    read_devices("video-devices", &video_devices);
    read_devices("audio-devices", &audio_devices);
    return 0;
}

const char *FCCon_GetVideoDeviceName(unsigned index)
{
    return index < video_devices.count ? video_devices.names[index] : NULL;
}

const char *FCCon_GetAudioDeviceName(unsigned index)
{
    return index < audio_devices.count ? audio_devices.names[index] : NULL;
}

/* A chosen device must still be listed at its scanned index: else it was unplugged since. */
static int still_plugged(const char *file, const device_list *scanned, unsigned index)
{
    device_list now;
    if (index == NONE)
        return 1;
    read_devices(file, &now);
    return index < scanned->count && index < now.count
        && strcmp(scanned->names[index], now.names[index]) == 0;
}

/* Devices that are live stay held until FCCon_Unplug releases them. */
int FCCon_GoLive(unsigned video, unsigned audio)
{
    if (live)
        return 1;
    if (!still_plugged("video-devices", &video_devices, video)
        || !still_plugged("audio-devices", &audio_devices, audio))
        return 1;
    fprintf(stderr, "FileCam: live video \"%s\", audio \"%s\"\n",
            video == NONE ? "none" : video_devices.names[video],
            audio == NONE ? "none" : audio_devices.names[audio]);
    live = 1;
    return 0;
}

void FCCon_Unplug(void)
{
    if (live)
        fprintf(stderr, "FileCam: unplugged\n");
    live = 0;
}

void FCCon_UnloadFile(void)
{
    file_loaded = file_playing = 0;
    file_length_ms = file_base_ms = 0;
}

/* 0: plays fully; 1: the audio has no decoder; 2: the video has none; negative: not media. */
int FCCon_LoadFile(const char *filename)
{
    AVFormatContext *format = NULL;
    int video = 0, audio = 0, video_ok = 0, audio_ok = 0, result;
    unsigned i;

    FCCon_UnloadFile();
    av_log_set_level(AV_LOG_QUIET);
    if (avformat_open_input(&format, filename, NULL, NULL) < 0)
        return -1;
    if (avformat_find_stream_info(format, NULL) < 0) {
        avformat_close_input(&format);
        return -1;
    }
    for (i = 0; i < format->nb_streams; i++) {
        AVCodecParameters *codec = format->streams[i]->codecpar;
        int decodable = avcodec_find_decoder(codec->codec_id) != NULL;
        if (codec->codec_type == AVMEDIA_TYPE_VIDEO) {
            video = 1;
            video_ok |= decodable;
        } else if (codec->codec_type == AVMEDIA_TYPE_AUDIO) {
            audio = 1;
            audio_ok |= decodable;
        }
    }
    if (format->duration > 0)
        file_length_ms = format->duration / (AV_TIME_BASE / 1000);
    avformat_close_input(&format);

    if (!video_ok && !audio_ok)
        return -1;
    result = audio && !audio_ok ? 1 : video && !video_ok ? 2 : 0;
    file_loaded = 1;
    return result;
}

int FCCon_StartFile(void)
{
    if (!file_loaded)
        return 1;
    if (!file_playing) {
        file_started_ms = now_ms();
        file_playing = 1;
        say("play");
    }
    return 0;
}

void FCCon_PauseFile(void)
{
    if (file_playing) {
        file_base_ms = file_position_ms();
        file_playing = 0;
        say("pause");
    }
}

void FCCon_StopFile(void)
{
    if (file_loaded) {
        say("stop");
        file_playing = 0;
        file_base_ms = 0;
    }
}

void FCCon_ScrubTo(unsigned thousandths)
{
    file_base_ms = file_length_ms * (thousandths < 1000 ? thousandths : 1000) / 1000;
    file_started_ms = now_ms();
    say("seek");
}

void FCCon_GetFileTime(unsigned *seconds, unsigned *total_seconds, unsigned *thousandths)
{
    long long pos = file_position_ms();
    *seconds = (unsigned)(pos / 1000);
    *total_seconds = (unsigned)(file_length_ms / 1000);
    *thousandths = file_length_ms > 0 ? (unsigned)(pos * 1000 / file_length_ms) : 0;
}
