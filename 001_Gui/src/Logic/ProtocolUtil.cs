/*
 * Converts between LitJson data and AbstractData models through PropertyBinder; WriteJson creates
 * a fresh model, lets the caller fill it, then serializes it.
 */
using System;
using static GameCore;

namespace Logic
{
	public static class ProtocolUtil
	{
		public static T ReadJson<T>(LitJson.JsonData json) where T : AbstractData, new()
		{
			return PropertyBinder.readDataModel_Json<T>(json);
		}
		
		public static LitJson.JsonData WriteJson<T>(Action<T> compose) where T : AbstractData, new()
		{
			T o = new T();
			
			// A null compose serializes a default-constructed model.
			if(compose != null)
			{
				compose(o);
			}

			LitJson.JsonData json = PropertyBinder.writeDataModel_Json(o);
			
			return json;
		}
	}
}
