/*
 * Contract for drop targets: report whether a type is supported, and handle dropped data with or
 * without its type.
 */
using System;

namespace DalreVia {
    public interface IDragAndDropable
    {
        bool IsTypeSupport(Type t);
        bool DropProc(Type DropableType, object DropableData);
        bool DropProc(object DropableData);
    }
}
