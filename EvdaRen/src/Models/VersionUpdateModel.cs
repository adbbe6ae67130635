/*
 * Request and response for an app update check. The request takes its project name from
 * MainSettings.ProjectName. The response gives a status, two domains, the latest version and a
 * download URL.
 */
namespace EvdaRen.Models
{
    class AppUpdateRequestModel
    {
        public string project { get; set; }

        public AppUpdateRequestModel(string _architecture)
        {
            project = Settings.MainSettings.ProjectName;
        }
    }

    class AppUpdateResponseModel
    {
        public byte status { get; set; }
        public string current_domain { get; set; }
        public string current_app_update_server_domain { get; set; }
        public string latest_version { get; set; }
        public string download_url { get; set; }
    }
}
