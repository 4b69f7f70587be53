/* Stand-in for kernel32's CreateFile on Linux under Mono: RawRead's DllImport of kernel32.dll is sent
 * here by PhotoReader.dll.config. It opens a file or device through Mono's own file layer
 * (System.IO.MonoIO.Open), so the handle it returns is one that Mono's FileStream accepts and closes.
 * The Windows values of the share mode and creation disposition equal those of FileShare and FileMode.
 * Returns -1 (an invalid handle) when the file can't be opened. */
#include <stdint.h>

#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u

/* Mono's embedding API, exported by the mono executable that loads this library. */
extern void *mono_get_corlib(void);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_method_desc_new(const char *name, int include_namespace);
extern void *mono_method_desc_search_in_class(void *desc, void *klass);
extern void *mono_domain_get(void);
extern void *mono_string_new(void *domain, const char *text);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
extern void *mono_object_unbox(void *obj);

intptr_t CreateFile(const char *fileName, uint32_t desiredAccess, int32_t shareMode, void *securityAttributes,
                    uint32_t creationDisposition, uint32_t flagsAndAttributes, void *templateFile)
{
    static void *open;
    if (!open) {
        void *klass = mono_class_from_name(mono_get_corlib(), "System.IO", "MonoIO");
        open = mono_method_desc_search_in_class(mono_method_desc_new("System.IO.MonoIO:Open(string,System.IO.FileMode,"
            "System.IO.FileAccess,System.IO.FileShare,System.IO.FileOptions,System.IO.MonoIOError&)", 1), klass);
    }
    int32_t mode = (int32_t)creationDisposition;
    int32_t access = ((desiredAccess & GENERIC_READ) ? 1 : 0) | ((desiredAccess & GENERIC_WRITE) ? 2 : 0);
    int32_t share = shareMode, options = 0, error = 0;
    void *args[] = { mono_string_new(mono_domain_get(), fileName), &mode, &access, &share, &options, &error };
    void *exc = 0;
    void *result = mono_runtime_invoke(open, 0, args, &exc);
    if (exc || !result)
        return -1;
    return *(intptr_t *)mono_object_unbox(result);
}
