#!/usr/bin/env bash
# Stand-in for a remote machine's admin share: no Windows machine exists here, so this lays out
# /MACHINE/c$ with GAC folders in the Windows layout, which CAGCompare reads as \\MACHINE\c$\...
# when Mono runs with MONO_IOMAP=all. The assemblies are copied from a folder in cache layout,
# <Name>/<version>_<culture>_<token>/<Name>.dll, such as Mono's /usr/lib/mono/gac. Versions from
# 4 on go to Windows/Microsoft.NET/assembly/GAC_MSIL with a "v4.0_" prefix, older ones to
# Windows/assembly/GAC_MSIL. Only .dll and .exe files are copied, as a Windows cache holds.
#
# Usage: stubs/make-share.sh MACHINE SOURCE [NAME...]   (no NAME: every assembly in SOURCE)
# Remove a stand-in machine with: rm -r /MACHINE
set -eu
shopt -s nullglob
machine=${1^^}
source=$2
shift 2
[ $# -gt 0 ] || set -- $(ls "$source")
for name in "$@"; do
  for folder in "$source/$name"/*/; do
    version=$(basename "$folder")
    case $version in
      [4-9].*|[1-9][0-9]*) target="/$machine/c\$/Windows/Microsoft.NET/assembly/GAC_MSIL/$name/v4.0_$version" ;;
      *) target="/$machine/c\$/Windows/assembly/GAC_MSIL/$name/$version" ;;
    esac
    files=("$folder"*.dll "$folder"*.exe)
    [ ${#files[@]} -gt 0 ] || continue
    mkdir -p "$target"
    cp -L "${files[@]}" "$target/"
  done
done
