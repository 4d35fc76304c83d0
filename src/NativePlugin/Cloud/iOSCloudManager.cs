/*
 * Abstract CloudManager subclass that declares no members, so all its behavior is inherited.
 */
namespace NativePlugin.Cloud
{
    public abstract class iOSCloudManager : CloudManager
    {
    }
}
