/*
 * Declares empty EventArgs subclasses that serve only as event argument types. None adds a member,
 * so a handler learns nothing except which event fired. Any data a raiser must pass has to be
 * added here as a property first.
 */
using System;

// Argument classes that only the event declarations name; nothing says what they hold.
public class SecondEventArgs : EventArgs { }
public class ThirdEventArgs : EventArgs { }
public class BitsEventArgs : EventArgs { }
public class LoadedArgs : EventArgs { }
public class PollEventArgs : EventArgs { }
public class FailedEventArgs : EventArgs { }
public class CommerceEventArgs : EventArgs { }
public class ConnectionArgs : EventArgs { }
public class CreatorGoalEventArgs : EventArgs { }
public class ChatEventArgs : EventArgs { }
public class BroadcastEventArgs : EventArgs { }
public class StateArgs : EventArgs { }
public class SessionArgs : EventArgs { }
public class SavedArgs : EventArgs { }
public class ClosedArgs : EventArgs { }
public class AlertEventArgs : EventArgs { }
public class ClaimEventArgs : EventArgs { }
public class ClearedArgs : EventArgs { }
public class CheerEventArgs : EventArgs { }
public class ExtensionEventArgs : EventArgs { }
