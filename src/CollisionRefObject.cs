/*
 * Wraps a native collision handle with its radius and XZ position. A static map from each handle's
 * truncated key back to its wrapper lets handles from native code be turned into objects again.
 * Destroy removes the entry and frees the native collision.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollisionRefObject
{
	/// <summary>
	/// Shared by all instances. An entry is added only for a non-zero handle and removed in
	/// Destroy.
	/// </summary>
	protected static Dictionary<int, CollisionRefObject> objectRegister = new Dictionary<int, CollisionRefObject>();

	protected IntPtr CollsionRefPtr;

	public int PtrKey;

	public float CollisionRadius;

	public Vector2 CollisionPosition = Vector2.zero;

	public IntPtr IntPtr
	{
		get
		{
			return CollsionRefPtr;
		}
	}

	public CollisionRefObject(IntPtr collsionRefPtr, float radius, Vector2 position)
	{
		CollsionRefPtr = collsionRefPtr;
		CollisionRadius = radius;
		CollisionPosition = position;
		// The key is the pointer cut to 32 bits; two handles with the same key make Add throw.
		PtrKey = unchecked((int)CollsionRefPtr.ToInt64());
		if (CollsionRefPtr != IntPtr.Zero)
		{
			objectRegister.Add(PtrKey, this);
		}
	}

	public static CollisionRefObject GetByPtr(int prtKey)
	{
		CollisionRefObject value;
		if (!objectRegister.TryGetValue(prtKey, out value))
		{
			return null;
		}
		return value;
	}

	public static CollisionRefObject GetByPtr(IntPtr collsionRefPtr)
	{
		CollisionRefObject value;
		// Truncates the handle the same way the constructor builds PtrKey, so lookups match
		// registered keys.
		if (!objectRegister.TryGetValue(unchecked((int)collsionRefPtr.ToInt64()), out value))
		{
			return null;
		}
		return value;
	}

	public virtual void Destroy()
	{
		if (CollsionRefPtr != IntPtr.Zero)
		{
			objectRegister.Remove(PtrKey);
			NatureLib.RemoveCollision(CollsionRefPtr);
		}
	}
}
