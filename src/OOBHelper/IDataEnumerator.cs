/*
 * Contract for collecting IData objects and iterating over them with a non-generic enumerator.
 */
using System.Collections.Generic;
using System.Collections;

namespace OOBHelper
{
    public interface IDataEnumerator
    {
        void AddObject(IData obj);
        IEnumerator GetEnumerator();
    }
}
