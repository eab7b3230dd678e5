// Small working replacement for the scene-manager plug-in: a configuration's levels read from <name>.txt
// beside the build, one a line, and each level's status kept in PlayerPrefs under the configuration's name.
using System;
using System.IO;
using UnityEngine;

public enum SMLevelStatus { NotVisited, Visited, Done }

public class SMSceneConfiguration
{
    public string name;
    public string[] levels;
}

public static class SMSceneConfigurationLoader
{
    public static SMSceneConfiguration LoadActiveConfiguration(string name)
    {
        return new SMSceneConfiguration { name = name, levels = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, name + ".txt")) };
    }
}

public class SMSceneManager
{
    readonly SMSceneConfiguration configuration;
    SMLevelProgress levelProgress;

    public SMSceneManager(SMSceneConfiguration configuration)
    {
        this.configuration = configuration;
    }

    public string ConfigurationName { get { return configuration.name; } }
    public string[] Levels { get { return configuration.levels; } }

    // The progress learns the first level, which counts as Visited while nothing is saved.
    public SMLevelProgress LevelProgress
    {
        get { return levelProgress; }
        set
        {
            levelProgress = value;
            levelProgress.firstLevel = Levels[0];
        }
    }

    // Marks the loaded level Done and the next one Visited, unless it is Done, and loads the next.
    public void LoadNextLevel()
    {
        int index = Array.IndexOf(Levels, Application.loadedLevelName);
        string next = Levels[index + 1];
        levelProgress.SetLevelStatus(Levels[index], SMLevelStatus.Done);
        if (levelProgress.GetLevelStatus(next) != SMLevelStatus.Done)
        {
            levelProgress.SetLevelStatus(next, SMLevelStatus.Visited);
        }
        Application.LoadLevel(next);
    }
}

public class SMLevelProgress
{
    readonly string configurationName;
    internal string firstLevel;

    public SMLevelProgress(string configurationName)
    {
        this.configurationName = configurationName;
    }

    public SMLevelStatus GetLevelStatus(string level)
    {
        string saved = PlayerPrefs.GetString(configurationName + "." + level);
        if (saved == string.Empty)
        {
            return level == firstLevel ? SMLevelStatus.Visited : SMLevelStatus.NotVisited;
        }
        return (SMLevelStatus)Enum.Parse(typeof(SMLevelStatus), saved);
    }

    internal void SetLevelStatus(string level, SMLevelStatus status)
    {
        PlayerPrefs.SetString(configurationName + "." + level, status.ToString());
    }
}
