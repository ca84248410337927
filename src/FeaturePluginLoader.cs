using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using FeatureGenerics.Interfaces;
using System.Diagnostics;

/// <summary>
/// Static handler for Feature Plugins
/// </summary>
internal static class FeaturePluginLoader
{
  private const string FEATURE_PLUGIN_INTERFACE_NAME = "IFeaturePlugin";
  private const string SEARCH_PATTERN_PLUGINS = "Feature*.dll";
  private const string PLUGINS_FOLDER = "plugins";
  // Folder to look for features
  private static readonly string _pathOfPlugins = null;

  // List of available feature plugins
  private static readonly List<IFeaturePlugin> _availablePlugins = new List<IFeaturePlugin>();

  /// <summary>
  /// Runs once on first use of the class; loading every plugin happens here.
  /// </summary>
  static FeaturePluginLoader()
  {
    // Make plugins folder (relative to actual library)
    String installationFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);  // Can be null (: Make (till now) no difference between dll or exe
    // With no installation folder the path stays null, Directory.Exists returns false for it, and
    // no plugins are loaded.
    if (!string.IsNullOrEmpty(installationFolder))   // Make pathname, doesn't need to exists (install problem), extension of handler dependend
    _pathOfPlugins = Path.Combine(installationFolder, PLUGINS_FOLDER);
  

    // Init must run after the path is set because it reads _pathOfPlugins.
    Init();
  }

  /// <summary>
  /// Plugins loaded in this handler
  /// </summary>
  public static List<IFeaturePlugin> Plugins => _availablePlugins;

  /// <summary>
  /// Searches plugin by its featureId on the FeaturePlugin-list
  /// </summary>
  public static IFeaturePlugin FindPlugin(string featureId) => Plugins.FirstOrDefault(plugin => plugin.FeatureId.Equals(featureId));

  /// <summary> 
  /// Responsible for actual finding of plugins
  /// </summary>
  static private void Init()
  {
    // Find pluginfiles
    if (Directory.Exists(_pathOfPlugins))  // Plugin directory
    {
      // The pattern also matches the shared FeatureGenerics library, which holds no plugin and is
      // skipped below.
      String[] pluginFileNames = Directory.GetFiles(_pathOfPlugins, SEARCH_PATTERN_PLUGINS);
      foreach (var plugin in pluginFileNames)
      {
        // The check is on the full path, so any file whose path contains this name is skipped.
        if (plugin.Contains("FeatureGenerics.dll")) continue;
        
        List<IFeaturePlugin> featurePlugins;
        // A file that is no assembly, or whose types need a missing dependency, is skipped, so the
        // other plugins still load.
        try { featurePlugins = LoadPlugin(plugin); }
        catch (Exception ex)
        {
          Trace.WriteLine(string.Format("Could not load plugin file {0}. Message={1}", plugin, ex.Message));
          continue;
        }
        // Null entries are dropped so that FindPlugin can dereference each plugin without a check.
        if (featurePlugins.Any())
          Plugins.AddRange(featurePlugins.Where(x => x != null));
      }
    }
  }

  /// <summary>  
  /// Actual creation given a filename
  /// </summary>  
  /// <param name="pluginFilename">Assemblywhere feature plugin is located</param>
  private static List<IFeaturePlugin> LoadPlugin(string pluginFilename)
  {
    // LoadFile needs an absolute path, which GetFiles returns for the absolute plugin folder.
    Assembly pluginAssembly = Assembly.LoadFile(pluginFilename);
    return pluginAssembly != null ? CreatePlugins(pluginAssembly) : new List<IFeaturePlugin>();
  }

  /// <summary>
  /// Instantiates plugins from assembly
  /// </summary>
  /// <param name="pluginAssembly">Assembly to extracd plugins from</param>
  static private List<IFeaturePlugin> CreatePlugins(Assembly pluginAssembly)
  {
    var featurePlugins = new List<IFeaturePlugin>();

    // Find Plugin which inherits IFeaturePlugin
    Type[] types = pluginAssembly.GetTypes();
    foreach (Type type in types)
    {
      // The try covers each type separately, so one plugin whose constructor throws does not stop
      // the rest of the assembly; a failing GetTypes above skips the file in Init.
      try
      {
        // Check if type is not interface and not abstract and public and has IFeaturePlugin
        if (!type.IsInterface &&
            !type.IsAbstract &&
            type.IsPublic &&
            type.GetInterface(FEATURE_PLUGIN_INTERFACE_NAME) != null)
        {
          featurePlugins.Add((IFeaturePlugin)Activator.CreateInstance(type));
        }
      }
      catch (Exception ex)
      {
        // Constructor failures arrive wrapped by Activator, so the inner exception's message is
        // the useful one.
        Trace.WriteLine(string.Format("Could not instantiate plugin. Message={0}. StackTrace={1}", (ex.InnerException ?? ex).Message, ex.InnerException?.InnerException));
      }
    }
    return featurePlugins;
  }
}
