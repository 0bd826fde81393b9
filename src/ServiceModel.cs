/*
 * Holds one shared settings object with a server status and a service URL, created on first access
 * through Instance with the Release status and a fixed endpoint as defaults.
 */
using UnityEngine;
using cakeslice;
using UnityEngine.SceneManagement;
using ZenroLio;

namespace ZenroLio
{
    public class ServiceModel
    {
        public ServerStatus serverStatus;

        public string url;


        private static ServiceModel instance;

        public ServiceModel()
        {
            serverStatus = ServerStatus.Release;
            url = "https://www.game-services.example/api.php";
        }

        public static ServiceModel Instance
        {
            get
            {
                // Later calls return this same object, so edits to its public fields reach every
                // caller.
                if (instance == null)
                {
                    instance = new ServiceModel();
                }
                return instance;
            }
        }
    }
}
