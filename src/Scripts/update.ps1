# The install step of the automatic update (Windows only). UpdateAutomaticService runs it from the
# program's folder as Scripts\update.ps1 once it has downloaded and checked C:\Builds\Latest.zip:
# it stops the program, expands the build over the program's folder and starts the program again.
$archive = 'C:\Builds\Latest.zip'
$appDir = Split-Path -Parent $PSScriptRoot

Write-Output "update.ps1: installing $archive into $appDir"
Stop-Process -Name local_api -Force -ErrorAction SilentlyContinue
Wait-Process -Name local_api -ErrorAction SilentlyContinue
Expand-Archive -Path $archive -DestinationPath $appDir -Force
Start-Process -FilePath (Join-Path $appDir 'local_api.exe') -WorkingDirectory $appDir
