/*
 * Reads an enum member's Description attribute and queries WMI through System.Management for the
 * MAC address, the operating system and the hardware vendor and model. The two WMI enums hold
 * class and property names as member names, and GetOperatingSystem and GetComputerSystemProduct
 * turn a WindowsAPIType member into a class name with ToString. Each WMI member catches any
 * exception and returns a fallback string instead of throwing. Nothing is shared between members,
 * so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Reflection;

namespace GoogleAnalysis.Shared
{
    internal static class AnalysisHelpers
    {
        /// <summary>
        /// 获取每个数据库平台的描述
        /// </summary>
        /// <param name="dsp">数据服务平台</param>
        public static string GetDescription(this DataServicesPlatform dsp)
        {
            var name = dsp.ToString();//产生成员的名称

            //使用成员名称，从myType获取FieldInfo，并尝试myAttribute对象
            var memInfo = dsp.GetType().GetField(name);
            // The false argument skips inherited attributes, and only the first
            // DescriptionAttribute found is used.
            var description = memInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // A member without a Description attribute is described by its own name.
            if (description.Length == 0)//特性没有实例化
            {
                return name;
            }
            return (description[0] as DescriptionAttribute).Description; //返回属性项的Description
        }

        /// <summary>
        /// 枚举Windows API数据类型
        /// </summary>
        public enum WindowsAPIType
        {
            /// <summary>
            /// Win32_PhysicalMemory
            /// </summary>
            Win32_PhysicalMemory,
            /// <summary>
            /// Win32_Processor
            /// </summary>
            Win32_Processor,
            /// <summary>
            /// win32_DiskDrive
            /// </summary>
            win32_DiskDrive,
            /// <summary>
            /// Win32_ComputerSystemProduct
            /// </summary>
            Win32_ComputerSystemProduct,
            /// <summary>
            /// Win32_DesktopMonitor
            /// </summary>
            Win32_DesktopMonitor,
            /// <summary>
            /// Win32_VideoController
            /// </summary>
            Win32_VideoController,
            /// <summary>
            /// Win32_OperatingSystem
            /// </summary>
            Win32_OperatingSystem
        }

        /// <summary>
        /// Windows API 字段枚举
        /// </summary>
        public enum WindowsAPIKeys
        {
            Name,
            VideoProcessor,
            AdapterRAM,
            ScreenWidth,
            ScreenHeight,
            Version,
            Size,
            Capacity,
            NumberOfCores
        }

        /// <summary>
        /// 获取本机Mac地址
        /// </summary>
        public static string MacAddress
        {
            get
            {
                try
                {
                    var result = "";
                    // The result is the MAC of the first adapter with IPEnabled true. It is an
                    // empty string if no adapter qualifies, and "unknown mac" if any WMI call or
                    // cast throws.
                    using var computerClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                    using var managementObjectCollection = computerClass.GetInstances();
                    foreach (var managementObject in managementObjectCollection)
                    {
                        // A null IPEnabled value makes this cast throw, which the catch turns into
                        // the fallback string.
                        if ((bool)managementObject["IPEnabled"])
                        {
                            result = managementObject["MacAddress"].ToString();
                            break;
                        }
                    }
                    return result;
                }
                catch
                {
                    return "unknown mac";
                }
            }
        }

        /// <summary>
        /// 获取操作系统
        /// </summary>
        public static string GetOperatingSystem()
        {
            var Processor = "未知";
            var Processor1 = "";
            var Processor2 = "";
            try
            {
                var item = WindowsAPIType.Win32_OperatingSystem;
                using var computerClass = new ManagementClass(item.ToString());
                using var managementObjectCollection = computerClass.GetInstances();
                // If several instances come back, the last one's values win.
                foreach (var managementObject in managementObjectCollection)
                {
                    Processor1 = (managementObject["Caption"]).ToString();
                    Processor2 = (managementObject["OSArchitecture"]).ToString();
                }
                // No separator is added, so a caption "X" and an architecture "64-bit" give
                // "X64-bit". With zero instances the result is an empty string, not "未知".
                Processor = Processor1 + Processor2;
            }
            catch (Exception)
            {
                Processor = "未知";
            }
            return Processor;
        }

        /// <summary>
        /// 获取硬件产品信息
        /// </summary>
        public static string GetComputerSystemProduct()
        {
            var Processor = "未知";
            try
            {
                var rows = new Dictionary<string, string>();
                var item = WindowsAPIType.Win32_ComputerSystemProduct;
                using var computerClass = new ManagementClass(item.ToString());
                using var managementObjectCollection = computerClass.GetInstances();
                foreach (var managementBaseObject in managementObjectCollection)
                {
                    var managementObject = (ManagementObject)managementBaseObject;
                    // The object path lists the key properties as Key="value" pairs joined by
                    // commas, and the next steps parse that text.
                    Processor = managementObject.Path.ToString();
                    // Parsing assumes no key value contains ',' or '='. Otherwise the pairs split
                    // wrongly, or Add meets a duplicate key and throws, which falls back to "未知".
                    var array = Processor.Split(',');
                    foreach (var item1 in array)
                    {
                        rows.Add(item1.Split('=')[0], item1.Split('=')[1]);
                    }
                    // Only the first instance is read.
                    break;
                }
                // A missing Vendor or Name key throws and gives "未知". Vendor "A" and Name "B"
                // produce "AB" once the quotes are removed.
                Processor = (rows["Vendor"] + rows["Name"]).Replace("\"", "");
            }
            catch
            {
                Processor = "未知";
            }
            return Processor;
        }
    }
}
