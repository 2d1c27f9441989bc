/*
 * Event delegates: one takes a raw native data pointer, the other a managed EventBase.
 */
using System;
using rail;

public delegate void RailEventCallBackFunction(RAILEventID event_id, IntPtr data);

public delegate void RailEventCallBackHandler(RAILEventID event_id, EventBase data);
