/*
 * Plain data holder whose four string properties stay null until set.
 */
using Assets.Scripts;
using UnityEngine;

namespace Assets.Scripts
{
    public class JsonResult
    {
        public JsonResult()
        {

        }
        public string name { get; set;}
        public string env { get; set;}
        public string id { get; set; }
        public string deviceID { get; set; }


    }
}
