namespace RIDCMC.Properties
{
    /// <summary>
    /// 强类型资源类：Resources.resx 中的资源
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("RIDCMC.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap TORTERIX1
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("TORTERIX1"); }
        }
    }
}
