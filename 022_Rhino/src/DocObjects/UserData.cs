/*
 * Static helpers copy or move user data between native objects through their pointers, and a
 * caller passes the id returned by MoveUserDataFrom to MoveUserDataTo.
 */
using System;

namespace Rhino.DocObjects
{
  public abstract class UserData
  {
    UserData() { }

    public static void Copy(Runtime.CommonObject source, Runtime.CommonObject destination)
    {
      var source_ptr = source.ConstPointer();
      var dest_ptr = destination.NonConstPointer();
      UnsafeNativeMethods.ON_Object_CopyUserData(source_ptr, dest_ptr);
    }

    public static Guid MoveUserDataFrom(Runtime.CommonObject objectWithUserData)
    {
      // A fresh id keys the held data, and Guid.Empty is returned if the native move fails.
      var list_id = Guid.NewGuid();
      var ptr = objectWithUserData.ConstPointer();
      return UnsafeNativeMethods.ON_UserDataHolder_MoveUserDataFrom(list_id, ptr) ? list_id : Guid.Empty;
    }

    public static void MoveUserDataTo(Runtime.CommonObject objectToGetUserData, Guid id, bool append)
    {
      // Guid.Empty marks a failed move, so there is nothing to restore.
      if (id == Guid.Empty) return;
      var ptr = objectToGetUserData.ConstPointer();
      UnsafeNativeMethods.ON_UserDataHolder_MoveUserDataTo(id, ptr, append);
    }
  }
}
