/*
 * Declares two empty marker attributes that carry no data themselves.
 */
using System;

public sealed class PoolRestoreValue : Attribute { }

public sealed class PoolRestoreAllValues : Attribute { }
