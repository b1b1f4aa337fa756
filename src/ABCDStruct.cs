/*
 * Four uint fields whose sequential layout fixes their memory order as A, B, C, D.
 */
using System.Runtime.InteropServices;

// Can hold 4 uints
[StructLayout(LayoutKind.Sequential)]
internal struct ABCDStruct
{
	public uint A;
	public uint B;
	public uint C;
	public uint D;
}
