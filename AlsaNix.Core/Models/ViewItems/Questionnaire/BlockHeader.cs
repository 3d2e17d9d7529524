/*
 * Immutable key and title pair that heads a questionnaire page and is compared by value.
 */
using System.Collections.Generic;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire
{
	public class BlockHeader
	{
		public BlockHeader(string key, string title)
		{
			Key = key;
			Title = title;
		}
		
		public string Key { get; }
		public string Title { get; }

		/// <summary>
		/// HeaderString returns Key and SubHeaderString returns Title, so the third term in Equals
		/// only repeats the Key comparison.
		/// </summary>
		public string HeaderString => Key;
		public string SubHeaderString => Title;

		public override bool Equals(object obj)
		{
			if(!(obj is BlockHeader h))
				return false;

			return (Key == h.Key) && (Title == h.Title) && (HeaderString == h.HeaderString);
		}
		public override int GetHashCode()
		{
			// Mixes each string's default hash with a multiply-and-add chain, so headers that are
			// equal always hash alike. A null Key or Title hashes to 0 rather than throwing.
			var hashCode = -199650554;
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Key);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Title);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HeaderString);
			return hashCode;
		}
	}
}
