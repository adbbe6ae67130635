/*
 * Generic response shapes sharing status and error_message, one with a string result and one with
 * an object result, plus a flat page's name, id name and text.
 */
namespace EvdaRen.Models
{
    class FlatPageModel
    {
        public string name { get; set; }
        public string id_name { get; set; }
        public string text { get; set; }
    }

    class HTTPResponseModel
    {
        public int status { get; set; }
        public string result { get; set; }
        public string error_message { get; set; }
    }

    class HTTPResponseObjectModel
    {
        public int status { get; set; }
        public object result { get; set; }
        public string error_message { get; set; }
    }
}
