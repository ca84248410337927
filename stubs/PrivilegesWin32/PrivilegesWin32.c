/*
 * Stand-in for the native licence library PrivilegesWin32.dll, which can't be had here.
 * It answers as a licence server that always refuses: nothing is activated, no operation or
 * show is allowed on any feature or plugin, no licence is genuine, and every displayable detail
 * is empty. No call, key or setting changes any answer.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef void (*privileges_changed_callback)(int32_t result);

typedef struct
{
    int32_t number_of_details;
    void *details;
} details_header;

static char *empty_text(void)
{
    char *text = malloc(1);
    if (text != NULL)
        text[0] = '\0';
    return text;
}

void CreateCliLicense(const char *guid) { (void)guid; }
void CreateWorkflowLicense(void) {}
void CreateEngineeringLicense(const char *guid) { (void)guid; }
void CreateDevelopmentLicense(const char *guid) { (void)guid; }
void DisposeLicense(void) {}

/* The debug entries grant nothing: the refusal stays in force. */
void DebugAddOperationOnFeatureWin32(int32_t operation, int32_t feature) { (void)operation; (void)feature; }
void DebugAddOperationOnPluginWin32(int32_t operation, int32_t plugin) { (void)operation; (void)plugin; }
void DebugActivateWin32(void) {}

/* The privileges never change, so the callback is never called. */
void HookToPrivilegesChangedEventWin32(privileges_changed_callback callback) { (void)callback; }
void UnHookToPrivilegesChangedEventWin32(privileges_changed_callback callback) { (void)callback; }

uint8_t GetIsActivatedWin32(void) { return 0; }
uint8_t GetIsDeactivatedByUserWin32(void) { return 0; }
void SetIsDeactivatedByUserWin32(int32_t value) { (void)value; }

void SetDisplayableLicenseDetailsFeaturesToSkipWin32(const uint32_t *features, int32_t count) { (void)features; (void)count; }
void SetDisplayableLicenseDetailsPluginsToSkipWin32(const uint32_t *plugins, int32_t count) { (void)plugins; (void)count; }

void ForceUpdateWin32(void) {}
int32_t DeActivateWin32(void) { return 0; }
int32_t UpdateProxySettings32(const char *address) { (void)address; return 0; }
int32_t GetIsLicenseGenuineWin32(int32_t force_check) { (void)force_check; return 0; }

uint8_t OperationAllowedOnFeatureWin32(int32_t feature, int32_t operation) { (void)feature; (void)operation; return 0; }
uint8_t OperationAllowedOnPluginWin32(int32_t plugin, int32_t operation) { (void)plugin; (void)operation; return 0; }
uint8_t ShowAllowedOnFeatureWin32(int32_t feature) { (void)feature; return 0; }
uint8_t ShowAllowedOnPluginWin32(int32_t plugin) { (void)plugin; return 0; }

static void *empty_details(void)
{
    return calloc(1, sizeof(details_header));
}

void *GetDisplayablePrivilegesWin32(void) { return empty_details(); }
void *GetDisplayablePluginPrivilegesWin32(void) { return empty_details(); }
void *GetDisplayableLicenseDetailsWin32(void) { return empty_details(); }
void FreeDisplayableDetailsWin32(void *details) { free(details); }

char *GetDisplayableBackdoorCodeWin32(void) { return empty_text(); }
char *GetDisplayablePluginBackdoorCodeWin32(void) { return empty_text(); }
void FreeDisplayableBackdoorCodeWin32(char *code) { free(code); }
char *GetOrderNumberWin32(void) { return empty_text(); }
void FreeOrderNumberWin32(char *order_number) { free(order_number); }
