using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The AppDownload screen: tells which version is out and opens its download address.
    /// </summary>
    public class AppUpdateManager : MonoBehaviour
    {
        [SerializeField] private Text _versionText;
        [SerializeField] private Button _downloadButton;

        /// <summary>
        /// parameters is an UpdateAppParameters (MainMenuController.ToggleScreen passes it as object).
        /// </summary>
        public void DownloadApp(object parameters)
        {
            UpdateAppParameters updateAppParameters = (UpdateAppParameters)parameters;
            _versionText.text = "New version " + updateAppParameters.appVersion + " is available. Please download it to continue.";
            _downloadButton.onClick.RemoveAllListeners();
            _downloadButton.onClick.AddListener(() =>
            {
                Application.OpenURL(updateAppParameters.appUrl);
            });
        }
    }

    [Serializable]
    public class UpdateAppParameters
    {
        public string appVersion;
        public string appUrl;
    }
}
