/*
 * Collects Data records in insertion order and exposes them for enumeration. Both the public
 * GetEnumerator and the explicit IEnumerable one hand out the underlying list's enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.EnterpriseServices;
namespace OOBHelper
{
    [ClassInterface(ClassInterfaceType.None)]
    public class DataEnumerator : ServicedComponent, IEnumerable, IDataEnumerator
    {
        internal List<IData> _values = new List<IData>(); 

        public IEnumerator GetEnumerator()
        {
            return this._values.GetEnumerator();
        }
        
        public void AddObject(OOBHelper.IData obj)
        {
            this._values.Add(obj);
        }

        System.Collections.IEnumerator
            System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
