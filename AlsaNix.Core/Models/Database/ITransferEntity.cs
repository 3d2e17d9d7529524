/*
 * Entities that carry a transfer code in Codtr; the generic form also exposes a typed id.
 */
namespace AlsaNix.Core.Models.Database
{
	public interface ITransferEntity
	{
		string Codtr { get; set; }
	}

	public interface ITransferEntity<TId> : ITransferEntity
	{
		TId GetId();
	}
}
