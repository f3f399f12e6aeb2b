/*
 * Loads every tagged config table once at startup and serves typed lookups from the loaded tables.
 * Awake sets the static Instance, runs Preload, and then caches the ConstantConfig with ID 1, so
 * Preload has to succeed first. Preload scans the types of Common.dll for ConfigAttribute, loads
 * the named bundle, and deserializes its text asset into that holder type. It then initializes the
 * holder and stores it in a map. Get, GetFirst and GetAll find a holder by the requested config
 * type and throw when none was stored.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Core;
using Mono;
using UnityEngine;

namespace Common
{
    public class ConfigComponent : Entity
    {
	    public static ConfigComponent Instance { get; set; }
	    public ConstantConfig constantConfig;
	    [CustomMethod(CustomMethodType.Awake)]
	    public void Awake()
	    {
		    Instance = this;
		    Preload();
		    constantConfig = Get<ConstantConfig>(1);
	    }

		public void Preload()
		{
			// Clearing first drops holders left from an earlier run, so only what this scan finds
			// stays.
			_allConfigHolders.Clear();
			ConfigHolder configHolder = null;
			
			try {
				Type[] types = Core.EventSystem.Instance.GetAssembly("Common.dll").GetTypes();
				foreach (Type type in types)
				{
					object[] attrs = type.GetCustomAttributes(typeof(ConfigAttribute), false);

					if (attrs.Length == 0)
					{
						continue;
					}

					if (!(type.GetCustomAttribute(typeof(ConfigAttribute)) is ConfigAttribute configAttribute))
					{
						Core.LogHelper.Error("配置文件类" + type.Name + "没有添加ConfigAttribute!");
						continue;
					}

					ResourcesComponent.Instance.LoadBundle(configAttribute.assetBundle);
					TextAsset asset = (TextAsset) ResourcesComponent.Instance.GetAsset(configAttribute.assetBundle, configAttribute.asset);
					// A result that is not a ConfigHolder becomes null, so that type is logged and
					// skipped.
					configHolder = JsonHelper.FromJson(asset.text, type) as ConfigHolder;

					if (configHolder == null)
					{
						Core.LogHelper.Error("JSON转"+type.Name+"失败!");
						continue;
					}
					
					configHolder.Init();
					// Get<T> looks holders up by the IConfig entry type, so ConfigType has to be
					// that type.
					_allConfigHolders[configHolder.ConfigType] = configHolder;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				throw;
			}

			Core.LogHelper.Log("所有配置文件初始化完成");
		}

		public T Get<T>(int ID) where T: class, IConfig
		{
			if (!_allConfigHolders.TryGetValue(typeof(T), out var holder))
		    {
			    throw new Exception($"ConfigComponent not found key: {typeof(T).FullName}");
		    }

		    // The cast uses as, so a holder result of another type comes back as null rather than
		    // throwing.
		    return holder.TryGet(ID) as T;
	    }

	    public T GetFirst<T>() where T : class, IConfig
	    {
		    if (!_allConfigHolders.TryGetValue(typeof(T), out var holder))
		    {
			    throw new Exception($"ConfigComponent not found key: {typeof(T).FullName}");
		    }

		    return holder.GetFirst() as T;
	    }

	    public T[] GetAll<T>() where T : class, IConfig
	    {
		    if (!_allConfigHolders.TryGetValue(typeof(T), out var holder))
		    {
			    throw new Exception($"ConfigComponent not found key: {typeof(T).FullName}");
		    }

		    var list = holder.GetAll();
		    // The array is sized from the holder's list, so it keeps the same order and length.
		    T[] tArray = new T[holder.GetAll().Count];

		    for (int i = 0; i < tArray.Length; i++)
		    {
			    tArray[i] = list[i] as T;
		    }

		    return tArray;
	    }

	    private readonly Dictionary<Type, ConfigHolder> _allConfigHolders = new Dictionary<Type, ConfigHolder>();
    }
}
