using GTA;

namespace MG_Liquidator
{
    public static class CameraManager
    {
        /// <summary>
        /// Gives the view back to the gameplay camera and removes script cameras.
        /// </summary>
        public static void Cleanup()
        {
            World.RenderingCamera = null;
            World.DestroyAllCameras();
        }
    }
}
