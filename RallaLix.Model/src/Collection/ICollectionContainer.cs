/*
 * Defines the callbacks an owner implements to learn of changes to its collection properties, each
 * naming the property that changed.
 */
using System;

namespace RallaLix.Model.Collection
{
    public interface ICollectionContainer<T>
    {
        void Added(String PropertyName, ElementAdded<T> ea);
        void Inserted(String PropertyName, ElementInserted<T> ei);
        void Removed(String PropertyName, ElementRemoved<T> er);
        /// <summary>
        /// In the shown callers ce is always null.
        /// </summary>
        void Cleared(String PropertyName, Element<T> ce);
    }
}
