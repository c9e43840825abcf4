using System;
using System.Collections.Generic;

using System.Reflection;

/// <summary>
/// Keeps listeners by event type and calls them through reflection.
/// </summary>
public partial class CharacterEventHandler
{
    public void RemoveAllListener(){
        _DelegateCache.Clear();
    }
}
