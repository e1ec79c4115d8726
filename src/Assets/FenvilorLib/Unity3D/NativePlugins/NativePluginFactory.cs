namespace Assets.FenvilorLib.Unity3D.NativePlugins
{
    public class NativePluginFactory
    {
        /// <summary> The platform's plug-in; this build runs without a phone, on the desktop one. </summary>
        public INativePlugin GetNativePlugin()
        {
            return new DesktopNativePlugin();
        }
    }
}
