@rem Stand-in for Visual Studio's VsDevCmd.bat: a marker only, so this folder passes as a
@rem Visual Studio Common7\Tools folder. MSBuild\Current\Bin\MSBuild.exe beside it does the building.
