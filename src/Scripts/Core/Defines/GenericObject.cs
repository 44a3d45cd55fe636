/*
 * Holds a single value as object so that different types can be passed through one field, and
 * casts it back on request. WithValue returns the same instance so that setting the value can be
 * chained onto construction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SysaTix.Core.Defines
{
    /// <summary>
    /// * 목적/요구사항 : 각종 Object를 한곳으로 모은다
    /// *    사  용  법 : obj = new GenericObject().WithValue<Dictionary<int, List<ImplantMaterialValue>>>(this.data.implantMaterialLists);
    /// *    사  용  법 : datas = base.implantData.GetValue<Dictionary<int, List<ImplantMaterialValue>>>();
    /// </summary>
    public class GenericObject
    {
        private object value;

        public T GetValue<T>()
        {
            // Throws InvalidCastException if T does not match the stored type; if T is a value
            // type and nothing was stored, unboxing null throws NullReferenceException.
            return (T)value;
        }

        public void SetValue<T>(T value)
        {
            this.value = value;
        }

        public GenericObject WithValue<T>(T value)
        {
            this.value = value;
            return this;
        }
    }


    /// <summary>
    /// All ranges are inclusive. Numbers such as 19 or 20 pass IsUpperTeeth but fail both
    /// IsLeftTeeth and IsRightTeeth, since the side checks cover only 11–18, 21–28, 31–38 and
    /// 41–48.
    /// </summary>
    public class TeethType
    {
        public static bool IsUpperTeeth(int teeth)
        {
            return 11 <= teeth && teeth <= 28;
        }

        public static bool IsLowerTeeth(int teeth)
        {
            return 31 <= teeth && teeth <= 48;
        }

        public static bool IsLeftTeeth(int teeth)
        {
            return (11 <= teeth && teeth <= 18) || (41 <= teeth && teeth <= 48);
        }

        public static bool IsRightTeeth(int teeth)
        {
            return (21 <= teeth && teeth <= 28) || (31 <= teeth && teeth <= 38);
        }
    }
}
