/*
 * Builds a mail message string, lists its item protocol models and reports whether it has images.
 */
using System.Collections.Generic;

using Logic.ProtocolModels;

namespace Logic
{
	public interface IMailBuilder
	{
		string buildMsg();

		List<ItemProtocolModel> getItems();

		bool hasImages();
	}
}
