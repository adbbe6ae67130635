/*
 * Request body holding one project name, set by the constructor.
 */
namespace EvdaRen.Models
{
    class RemoteSettingsModel
    {
        public string project { get; set; }

        public RemoteSettingsModel(string _project)
        {
            project = _project;
        }
    }
}
