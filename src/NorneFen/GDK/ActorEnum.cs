/*
 * Empty ActorBase subclass, generic over a struct type parameter T.
 */
using System;

namespace NorneFen.GDK
{
	public class ActorEnum<T> : ActorBase where T : struct, IComparable, IConvertible, IFormattable
	{
	}
}
