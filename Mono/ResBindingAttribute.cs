/*
 * Class attribute, repeatable and not inherited, that carries an asset bundle name and a resource
 * name.
 */
using System;
using Core;

namespace Mono
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ResBindingAttribute : Attribute
    {
        public String assetBundle { get; set; }
        public String resource { get; set; }

    }
}
