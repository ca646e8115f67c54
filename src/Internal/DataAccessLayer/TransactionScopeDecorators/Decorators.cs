/*
 * Wraps the metadata cleaner, inserter and provider so that each call to the wrapped service runs
 * inside a transaction scope at an isolation level chosen at construction. The base class holds
 * the wrapped service and the level. It routes both void and value-returning calls through
 * DatabaseUtilities.ExecuteInTransactionScope. Each derived class only forwards its interface
 * members with the arguments unchanged.
 */
using System;
using System.Transactions;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common.DatabaseAccess;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.TransactionScopeDecorators
{
	public abstract class TransactionScopeDecoratorBase<TWrappedService> where TWrappedService : class
	{
		private readonly IsolationLevel _isolationLevel;

		protected TransactionScopeDecoratorBase(TWrappedService wrappedService, IsolationLevel isolationLevel)
		{
			WrappedService = wrappedService;
			_isolationLevel = isolationLevel;
		}

		protected TWrappedService WrappedService { get; private set; }

		protected void ExecuteInTransactionScope(Action actionToExecute)
		{
			// A void action is adapted to the generic overload by returning a dummy 0 that is
			// discarded, so both paths share one scope setup.
			ExecuteInTransactionScope(() =>
			                          	{
			                          		actionToExecute();
			                          		return 0;
			                          	});
		}

		protected TResult ExecuteInTransactionScope<TResult>(Func<TResult> funcToExecute)
		{
			return DatabaseUtilities.ExecuteInTransactionScope(_isolationLevel, funcToExecute);
		}
	}

	public sealed class TransactionScopeDecoratorForMetadataCleaner : TransactionScopeDecoratorBase<IMetadataCleaner>, IMetadataCleaner
	{
		public TransactionScopeDecoratorForMetadataCleaner(IMetadataCleaner wrappedService, IsolationLevel isolationLevel) : base(wrappedService, isolationLevel)
		{
		}

		/// <summary>
		/// onMetadataDeleting is passed through, so whatever it does shares the scope with the
		/// DELETE the wrapped cleaner runs.
		/// </summary>
		public void DeleteMetadata(long metadataId, Action onMetadataDeleting)
		{
			ExecuteInTransactionScope(() => WrappedService.DeleteMetadata(metadataId, onMetadataDeleting));
		}

		public void DeleteFilteredMetadata(MetadataFilteringExpression metadataFilteringExpression)
		{
			ExecuteInTransactionScope(() => WrappedService.DeleteFilteredMetadata(metadataFilteringExpression));
		}
	}

	internal sealed class TransactionScopeDecoratorForMetadataInserter : TransactionScopeDecoratorBase<IMetadataInserter>, IMetadataInserter
	{
		public TransactionScopeDecoratorForMetadataInserter(IMetadataInserter wrappedService, IsolationLevel isolationLevel) : base(wrappedService, isolationLevel)
		{
		}
		
		/// <summary>
		/// The wrapped inserter's boolean result is returned unchanged, and any callback the
		/// wrapped inserter invokes during the call runs inside the scope opened here.
		/// </summary>
		public bool TryInsertMetadata(Func<Metadata> createMetadataInTransactionScope, Action<Metadata> onMetadataInserted, bool isUniqueConstraintViolationExpected)
		{
			return ExecuteInTransactionScope(() => WrappedService.TryInsertMetadata(createMetadataInTransactionScope, onMetadataInserted, isUniqueConstraintViolationExpected));
		}
	}

	/// <summary>
	/// Reads also go through a scope, so each provider query runs inside a scope at the configured
	/// isolation level.
	/// </summary>
	internal sealed class TransactionScopeDecoratorForMetadataProvider : TransactionScopeDecoratorBase<IMetadataProvider>, IMetadataProvider
	{
		public TransactionScopeDecoratorForMetadataProvider(IMetadataProvider wrappedService, IsolationLevel isolationLevel) : base(wrappedService, isolationLevel)
		{
		}

		public Metadata GetMetadataById(long metadataId)
		{
			return ExecuteInTransactionScope(() => WrappedService.GetMetadataById(metadataId));
		}

		public MetadataProvidingResult GetMetadata(MetadataProvidingCriteria metadataProvidingCriteria)
		{
			return ExecuteInTransactionScope(() => WrappedService.GetMetadata(metadataProvidingCriteria));
		}

		public StatisticsCalculationResult[] CalculateStatistics(StatisticsCalculationParameters parameters)
		{
			return ExecuteInTransactionScope(() => WrappedService.CalculateStatistics(parameters));
		}
	}
}
