using System;
using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Dao
{
	/// <summary>
	/// The master tables, each read on first use from Resources/Masters/{table class name}. A table
	/// with no data file is null.
	/// </summary>
	public class MasterManager : GameSingleton<MasterManager>
	{
		private const string MasterPath = "Masters/";

		private readonly Dictionary<Type, IMaster> masters = new Dictionary<Type, IMaster>();

		public T Get<T>() where T : class, IMaster, new()
		{
			IMaster master;
			if (!masters.TryGetValue(typeof(T), out master))
			{
				var data = Resources.Load<TextAsset>(MasterPath + typeof(T).Name);
				if (data != null)
				{
					master = new T();
					master.Load(data.text);
				}
				masters[typeof(T)] = master;
			}
			return master as T;
		}

		/// <summary>
		/// Drops the loaded tables, so the next Get reads them again.
		/// </summary>
		public void Clear()
		{
			masters.Clear();
		}
	}
}
