/*
 * Keeps one instance per service type, keyed by the generic type argument rather than the
 * instance's runtime type. RetainAndReplaceService swaps in a substitute and saves the instance it
 * displaces, and RestoreService puts the saved instance back.
 */
using System;
using System.Collections.Generic;

namespace Infrastructure
{
	public class ServicesContainer : IContainer
	{
		readonly Dictionary<Type, object> mServices = new Dictionary<Type, object>();

		/// <summary>
		/// Holds at most one displaced instance per type, filled by RetainAndReplaceService.
		/// </summary>
		readonly Dictionary<Type, object> mRetainedServices = new Dictionary<Type, object>();

		public IContainer ConfigureService<TServiceInterface>(TServiceInterface serviceInstance)
		{
			mServices[typeof(TServiceInterface)] = serviceInstance;
			return this;
		}

		public TServiceInterface GetService<TServiceInterface>()
		{
			if (!mServices.ContainsKey(typeof(TServiceInterface)))
			{
				// An unregistered type gives default: null for reference types, zero for value
				// types.
				return default(TServiceInterface);
			}

			var service = (TServiceInterface)mServices[typeof(TServiceInterface)];

			return service;
		}

		public void RetainAndReplaceService<TServiceInterface>(TServiceInterface newService)
		{
			if (mServices.ContainsKey(typeof(TServiceInterface)))
			{
				// Only the first replacement is saved, so after several replacements a restore
				// still returns the instance registered before all of them.
				if (!mRetainedServices.ContainsKey(typeof(TServiceInterface)))
				{
					var lastService = mServices[typeof(TServiceInterface)];
					mRetainedServices.Add(typeof(TServiceInterface), lastService);
				}

				mServices.Remove(typeof(TServiceInterface));
			}

			mServices.Add(typeof(TServiceInterface), newService);
		}

		public void RestoreService<TServiceInterface>()
		{
			// Without a saved instance the current service is left as it is.
			if (mRetainedServices.ContainsKey(typeof(TServiceInterface)))
			{
				var retainedService = (TServiceInterface)mRetainedServices[typeof(TServiceInterface)];
				mRetainedServices.Remove(typeof(TServiceInterface));
				mServices[typeof(TServiceInterface)] = retainedService;
			}
		}
	}
}
