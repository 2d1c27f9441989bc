/*
 * Log contract over items constrained to ILogItem, with a level; items are added directly or
 * through the Info, Warning and Error helpers, and Clear empties them.
 */
using System.Collections.Generic;
namespace TriangleNet.Log
{
	public interface ILog<T> where T : ILogItem
	{
		IList<T> Data
		{
			get;
		}

		LogLevel Level
		{
			get;
		}

		void Add(T item);

		void Clear();

		void Info(string message);

		void Error(string message, string info);

		void Warning(string message, string info);
	}
}
