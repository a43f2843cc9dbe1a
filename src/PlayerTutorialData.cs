/*
 * Records which tutorial scenarios the player has passed, saved as a comma-separated string of ids
 * such as 3,7,12 that LoadFromSave splits back into the list. PassScenario does not check for
 * duplicates, so an id passed twice is stored twice.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;

public class PlayerTutorialData
{
	public PlayerTutorialData()
	{
		passedScenarios = new List<int>();
	}

    public List<int> passedScenarios { get; private set; }

    public bool TestScenarioPassed(int scenario)
    {
        return passedScenarios.IndexOf(scenario) >= 0;
    }

	public void PassScenario(int scenario)
	{
		passedScenarios.Add(scenario);
	}

    public void LoadFromSave(JToken source)
    {
        passedScenarios.Clear();

        // An empty string means no scenarios. Splitting it would give one empty id, which
        // Convert.ToInt32 rejects.
        if (((string)source).Length == 0)
        {
            return;
        }

        string[] scenariosArr = ((string)source).Split(',');

        foreach (string id in scenariosArr)
        {
            passedScenarios.Add(Convert.ToInt32(id));
        }            
    }

    public string ToJson()
    {        
        string json = string.Empty;
        foreach (int id in passedScenarios)
        {
            json += id + ",";
        }
        json = json.TrimEnd(',');
        return json;
    }
}
