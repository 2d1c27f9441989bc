/*
 * Cdecl delegate that native code calls with captured voice data as an encoded buffer pointer and
 * a length.
 */
using System;
using System.Runtime.InteropServices;
using rail;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void RailCaptureVoiceCallback(EnumRailVoiceCaptureFormat fmt, bool is_last_package, IntPtr encoded_buffer, uint encoded_length);
