/*
 * Thin MiniJSON wrappers that convert between JSON text and string-keyed dictionaries, used for
 * analytics and popup data.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class AndroidTools {
	
	private static string TAG = "BrarozoServices: ";

    #region JSON SERIALIZATION
    public static string dataToJson(Dictionary<string, object> data){
        return Json.Serialize(data);
    }

    public static Dictionary<string, object> dataFromJson(string json){
        // Direct cast: JSON whose top level is not an object throws InvalidCastException.
        return (Dictionary<string, object>)Json.Deserialize(json);
    }
    #endregion
}
