/*
 * Chooses between array and object containers, and between compact and indented output.
 */
using System;

namespace SimpleJSON
{
    public enum JSONContainerType { Array, Object }
	public enum JSONTextMode { Compact, Indent }
}
