/*
 * Abstract CloudManager subclass that adds no members of its own.
 */
namespace NativePlugin.Cloud
{
    public abstract class DebugCloudManager : CloudManager
    {
    }
}
