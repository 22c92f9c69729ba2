/*
 * Builds a text debug report for a Unity client and caches it between refreshes. The constructor
 * subscribes to the mediator construct and destroy delegates, which keep a running count of
 * mediators per name. LogUsage rebuilds the cached string once more than two seconds have passed
 * since the last recorded rebuild. If any of the info, warning or error flags is set, the report
 * lists the matching console entries from ClientSingleton. Otherwise it lists SystemInfo details
 * and the active mediator count, with the per-name counts added on request.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.Utility;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
  public class MemoryUsageTool
  {
    /// <summary>
    /// Maps each mediator name to its constructions minus its destroy calls. A destroy call for a
    /// name that has not been seen yet stores -1, so a value can be zero or negative.
    /// </summary>
    private Dictionary<string, int> _instantiatedMediators = new Dictionary<string, int>();

    private const float REFRESH_INTERVAL = 2f;
    public MemoryUsageTool()
    {
      // Because ShowError starts true, LogUsage begins in the console-entry branch, not the
      // system-info branch.
      ShowError = true;
      // Only mediators constructed or destroyed after this instance exists are counted.
      Mediator.OnMediatorConstructedDelegate += HandleOnMediatorConstructed;
      Mediator.OnMediatorDestroyCalledDelegate += HandleOnMediatorDestroyCalled;
    }

    public bool LogEnabled { get; set; }
    public bool ShowInfo { get; set; }
    public bool ShowWarning { get; set; }
    public bool ShowError { get; set; }
    public bool ShowTexturesBreakdown { get; set; }
    public bool ShowAudioClipsBreakdown { get; set; }
    public bool ShowObjectsBreakdown { get; set; }
    public bool ShowMediatorsBreakdown { get; set; }
    public bool ShowNotCurrentlyActiveMediators { get; set; }

    /// <summary>
    /// For example, one construction followed by two destroy calls leaves that name at -1.
    /// </summary>
    private void HandleOnMediatorDestroyCalled(string mediatorName)
    {
      if (_instantiatedMediators.ContainsKey(mediatorName))
        _instantiatedMediators[mediatorName] -= 1;
      else
        _instantiatedMediators.Add(mediatorName, -1);
    }

    private void HandleOnMediatorConstructed(string mediatorName)
    {
      if (_instantiatedMediators.ContainsKey(mediatorName))
        _instantiatedMediators[mediatorName] += 1;
      else
        _instantiatedMediators.Add(mediatorName, 1);
    }

    /// <summary>
    /// Keeps the last report so that calls between refreshes return it unchanged.
    /// </summary>
    string _output;
    float _lastRecalcTime;

    ~MemoryUsageTool()
    {
    }

    public string LogUsage()
    {
      // _lastRecalcTime starts at 0, so until Time.time passes 2 the cached _output is still null
      // and null is returned.
      float time = Time.time - _lastRecalcTime;
      if (time > REFRESH_INTERVAL)
      {
        _output = string.Empty;

        // show summary errors
        if (ShowWarning || ShowInfo || ShowError)
        {
          _output += "Time since startup: " + Time.realtimeSinceStartup.ToString("F3");
          // The same filter runs over UnityLogErrors and then UnityLogInfo. ShowError admits
          // Error, Exception and Assert entries, ShowInfo admits Log entries and ShowWarning
          // admits Warning entries.
          foreach (ClientSingleton.ConsoleData consoleData in ClientSingleton.Instance.UnityLogErrors)
          {
            if ((ShowError && (consoleData.type == LogType.Error || consoleData.type == LogType.Exception || 
              consoleData.type == LogType.Assert)) || ( ShowInfo && consoleData.type == LogType.Log)
              || (ShowWarning && consoleData.type == LogType.Warning))
            {
              _output += "\n=======================\n" + consoleData.type + " at " + consoleData.time.ToString("F3") +
                      "\n=======================\n" + consoleData.name + "\n";
              _output += "==== Stacktrace ====\n" + consoleData.stack + "\n";
            }
          }

          foreach (ClientSingleton.ConsoleData consoleData in ClientSingleton.Instance.UnityLogInfo)
          {
            if ((ShowError && (consoleData.type == LogType.Error || consoleData.type == LogType.Exception ||
              consoleData.type == LogType.Assert)) || (ShowInfo && consoleData.type == LogType.Log)
              || (ShowWarning && consoleData.type == LogType.Warning))
            {
              _output += "\n=======================\n" + consoleData.type + " at " + consoleData.time.ToString("F3") +
                      "\n=======================\n" + consoleData.name + "\n";
              _output += "==== Stacktrace ====\n" + consoleData.stack + "\n";
            }
          }
        }
        else  // otherwise, show user information
        {
          _output += "\nProcessorType: " + SystemInfo.processorType;
          _output += "\nProcessorCount: " + SystemInfo.processorCount;
          _output += "\nDevice-Uid: " + SystemInfo.deviceUniqueIdentifier;
          _output += "\nDevice-Model: " + SystemInfo.deviceModel;
          _output += "\nDevice-Name: " + SystemInfo.deviceName;
          _output += "\nOS: " + SystemInfo.operatingSystem;
          _output += "\nMemorySize: " + SystemInfo.systemMemorySize;
          _output += "\nGPU-Memory: " + SystemInfo.graphicsMemorySize;
          _output += "\nGPU-Name: " + SystemInfo.graphicsDeviceName;
          _output += "\nGPU-Vendor: " + SystemInfo.graphicsDeviceVendor;
          _output += "\nGPU-VendorID: " + SystemInfo.graphicsDeviceVendorID;
          _output += "\nGPU-id: " + SystemInfo.graphicsDeviceID;
          _output += "\nGPU-Version: " + SystemInfo.graphicsDeviceVersion;
          _output += "\nGPU-ShaderLevel: " + SystemInfo.graphicsShaderLevel;
          _output += "\nGPU-PixelFillrate: " + SystemInfo.graphicsPixelFillrate;
          // show the user /debug info 
          _output += "\n======\n"; // end header info
          // The timestamp is set only in this branch. In the console branch the elapsed time keeps
          // exceeding the interval, so the report is rebuilt on every call.
          _lastRecalcTime = Time.time;
          // BaseActiveCount is read from BaseMediator and is separate from the per-name counts in
          // _instantiatedMediators.
          _output += "Mediator count: " + BaseMediator.BaseActiveCount + "\n";
          if (ShowMediatorsBreakdown)
          {
            _output += MediatorsBreakdown(ShowNotCurrentlyActiveMediators);
          }
        }
      }
      return _output;
    }

    private string MediatorsBreakdown(bool showMediatorsNotCurrentlyActive)
    {
      string output = string.Empty;
      foreach (KeyValuePair<string, int > mediatorCount in _instantiatedMediators)
      {
        // A name with a zero or negative count is shown only when the flag is set. For example,
        // {A: 2, B: 0} with the flag false gives "A: 2\n".
        if(mediatorCount.Value > 0 || showMediatorsNotCurrentlyActive)
          output += mediatorCount.Key + ": " + mediatorCount.Value + "\n";
      }
      return output;
    }

    /// <summary>
    /// Returns the sum in bytes of Profiler.GetRuntimeMemorySize over the given objects. When
    /// detailed usage is on, it also adds one name and size line per object to output. The Profiler
    /// is switched on for the loop and switched off at the end.
    /// </summary>
    private int memoryForUnityObjectArray(Object[] objects, ref string output, bool showDetailedUsage)
    {
      // returns total output
      Profiler.enabled = true;
      int output_total_size = 0;
      List<KeyValuePair<int, string>> sizingList = new List<KeyValuePair<int, string>>();
      foreach (Object o in objects)
      {
        int size = Profiler.GetRuntimeMemorySize(o); // in bytes;
        output_total_size += size;
        if (showDetailedUsage)
        {
          // add to key pair sizing
          sizingList.Add(new KeyValuePair<int, string>(size, o.name + ": " + Utilities.FormatMemoryUsage(size) + "\n")); 
        }
      }
      if (showDetailedUsage)
      {
        // sort
        sizingList.Sort(delegate (KeyValuePair<int, string> x, KeyValuePair<int, string> y)
        {
          // The sort puts sizes in ascending order and the Reverse after it makes them largest
          // first. For example, sizes 10, 300, 40 print as 300, 40, 10.
          return x.Key.CompareTo(y.Key);
        });
        // reverse
        sizingList.Reverse();
        // show output 
        foreach (KeyValuePair<int, string> s in sizingList)
        {
          output += s.Value;
        }
      }
      Profiler.enabled = false;
      return output_total_size;
    }
    /// <summary>
    /// The class has no base type, so Unity does not call this method on its own.
    /// </summary>
    void Update()
    {
    }
  }
}
