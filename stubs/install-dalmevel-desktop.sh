#!/bin/sh
# Stand-in for installing the conferencing client Dalmevel Desktop, which is not on this machine.
# It leaves for the current user what the install leaves in the registry (Mono keeps it under
# $HOME/.mono/registry): the key HKEY_CURRENT_USER\Software\Dalmevel\Dalmevel Desktop\2.0 that
# Program.Main checks, with the device lists and the current choices that the Console takes on
# its first start.
# Usage: install-dalmevel-desktop.sh CAMERAS CURRENT_CAMERA MICROPHONES CURRENT_MICROPHONE
#   CAMERAS, MICROPHONES: device names separated by "|"; CURRENT_*: an index into that list.
[ $# -eq 4 ] || { sed -n 7,8p "$0" >&2; exit 2; }
CAMERAS=$1 CURRENT_CAMERA=$2 MICROPHONES=$3 CURRENT_MICROPHONE=$4 exec csharp -e '
var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Dalmevel\Dalmevel Desktop\2.0");
key.SetValue("Cameras", Environment.GetEnvironmentVariable("CAMERAS").Split(new string[] { "|" }, StringSplitOptions.None));
key.SetValue("Current Camera", int.Parse(Environment.GetEnvironmentVariable("CURRENT_CAMERA")));
key.SetValue("Microphones", Environment.GetEnvironmentVariable("MICROPHONES").Split(new string[] { "|" }, StringSplitOptions.None));
key.SetValue("Current Microphone", int.Parse(Environment.GetEnvironmentVariable("CURRENT_MICROPHONE")));
key.Close();'
