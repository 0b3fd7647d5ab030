/*
 * Maps four subscription toggles to and from string-keyed settings. Keys not handled by the switch
 * are ignored, and the "technical" key drives the tech toggle. GetConfiguration writes the same
 * four keys, and its values can be read back by Configure.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIToggleGroup : UIElement
{
    public Toggle events;
    public Toggle news;
    public Toggle tech;
    public Toggle store;

    public void Configure(Dictionary<string, object> tags)
    {
        foreach(var pair in tags)
        {
            switch(pair.Key)
            {
                case "events":
                {
                    // Each value is turned into a string and parsed, so it must read "True" or
                    // "False" (case does not matter), or bool.Parse throws.
                    events.isOn = bool.Parse(pair.Value.ToString());
                }
                break;

                case "news":
                {
                    news.isOn = bool.Parse(pair.Value.ToString());
                }
                break;

                case "store":
                {
                    store.isOn = bool.Parse(pair.Value.ToString());
                }
                break;

                case "technical":
                {
                    tech.isOn = bool.Parse(pair.Value.ToString());
                }
                break;
            }
        }
    }

    public Dictionary<string, string> GetConfiguration()
    {
        // Values are written as bool.ToString, giving "True" or "False".
        Dictionary<string, string> config = new Dictionary<string, string>();

        config.Add("events", events.isOn.ToString());
        config.Add("news", news.isOn.ToString());
        config.Add("store", store.isOn.ToString());
        config.Add("technical", tech.isOn.ToString());

        return config;
    }
}
