// Stand-in for Plugin.Permissions: the location permission, kept in the device's data folder; a request asks the user.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms.Internals;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Plugin.Permissions also lists Camera, Storage, Contacts and other permissions, but only
    /// Location exists here.
    /// </summary>
    public enum Permission
    {
        Location
    }

    /// <summary>
    /// Plugin.Permissions also has Disabled and Restricted, which are missing here, so this stub
    /// never reports either of them.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    /// <summary>
    /// Plugin.Permissions also offers OpenAppSettings, which this stub lacks.
    /// </summary>
    public class PermissionsImplementation
    {
        const string Allow = "اجازه";

        static string FilePath => Path.Combine(DeviceHost.DataFolder, "permissions.json");

        static Dictionary<Permission, PermissionStatus> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<Permission, PermissionStatus>>(File.ReadAllText(FilePath))
                : new Dictionary<Permission, PermissionStatus>();
        }

        static PermissionStatus? Stored(Permission permission) => Load().TryGetValue(permission, out var status) ? status : (PermissionStatus?)null;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(Stored(permission) ?? PermissionStatus.Denied);
        }

        // Android asks for the rationale once the user has denied the permission.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(Stored(permission) == PermissionStatus.Denied);
        }

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                var status = Stored(permission) ?? PermissionStatus.Denied;
                if (status != PermissionStatus.Granted)
                {
                    var prompt = new Prompt { Message = "اجازه دسترسی به مکان این دستگاه داده شود؟", Buttons = { Allow, "رد" } };
                    status = await DeviceHost.Ask(prompt) == Allow ? PermissionStatus.Granted : PermissionStatus.Denied;
                    var stored = Load();
                    stored[permission] = status;
                    Directory.CreateDirectory(DeviceHost.DataFolder);
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(stored));
                }
                results[permission] = status;
            }
            return results;
        }
    }
}
