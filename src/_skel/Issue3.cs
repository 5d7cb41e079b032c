// TEMPORARY skeleton (issue 3): replaced by real code, then this file is deleted.
using System;
namespace Norreren {
 public partial class AutoCADCleaner { void KillAcadBeforeClean(LogMessageDelegate l) => throw new NotImplementedException(); void CleanAutoCAD2027(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); }
 public partial class AutoCADArchitectureCleaner { readonly int[] _supportedVersions = {}; void CleanAutoCADArchitecture2027(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); }
 public partial class AutoCADElectricalCleaner { readonly int[] _supportedVersions = {}; void CleanAutoCADElectrical2027(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); }
 public partial class AutoCADMechanicalCleaner { readonly int[] _supportedVersions = {}; void CleanAutoCADMechanical2027(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); }
 public partial class Civil3DCleaner { readonly int[] _supportedVersions = {}; void CleanCivil3D2018(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); void CleanCivil3D2026(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); }
 public partial class InventorCleaner { readonly int[] _supportedVersions = {}; void CleanInventor2027(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); }
 public partial class NavisworksCleaner { readonly int[] _supportedVersions = {}; void CleanNavisworks2027(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); }
 public partial class Plant3DCleaner { readonly int[] _supportedVersions = {}; void CleanPlant3D2027(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); }
 public partial class RevitCleaner { readonly int[] _supportedVersions = {}; void CleanRevit2027(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); }
 public partial class PowerMillCleaner { void CleanPowerMill2025(UpdateProgressDelegate u, LogMessageDelegate l, bool c) => throw new NotImplementedException(); }
 public class MotionBuilderCleaner : ICleaner {
  public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage) => throw new NotImplementedException();
  public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox) => throw new NotImplementedException();
  public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage) => throw new NotImplementedException();
  public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox) => throw new NotImplementedException();
 }
 public class MudboxCleaner : ICleaner {
  public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage) => throw new NotImplementedException();
  public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox) => throw new NotImplementedException();
  public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage) => throw new NotImplementedException();
  public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox) => throw new NotImplementedException();
 }
}
