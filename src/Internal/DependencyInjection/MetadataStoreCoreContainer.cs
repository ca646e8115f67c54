/*
 * Builds and owns the SQL Server metadata components, which share one connection factory, table
 * name and schema definitions. The constructor stores its settings and builds a validator from the
 * compiled payload schemas. It then creates the synchronous inserter and a queued asynchronous
 * inserter on top of it. It also creates the cleaner, the provider and an updater that reads
 * through that provider. The cleaner and the provider share one filtering expression processor
 * tree. Dispose releases the asynchronous inserter and then its job executer.
 */
using System;
using System.IO;
using System.Xml.Schema;
using Enterprise.Backup.MetadataStore.Events;
using Enterprise.Backup.MetadataStore.Internal.AsynchronousMetadataInserter;
using Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode;
using Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering;
using Enterprise.Backup.MetadataStore.Internal.MetadataValidation;
using Enterprise.Common;
using Enterprise.Common.DatabaseAccess;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;
using Enterprise.Common.Collections;

namespace Enterprise.Backup.MetadataStore.Internal.DependencyInjection
{
	internal sealed class MetadataStoreCoreContainer : IDisposable
	{
		/// <summary>
		/// Not readonly because it is assigned in SetupMetadataAgents rather than directly in the
		/// constructor.
		/// </summary>
		private IJobExecuter _metadataInserterJobExecuter;
		private readonly MetadataStoreEventsManager _metadataStoreEventsManager;
		private readonly IComponentLogger<MetadataInserterEvents> _componentLogger;
		private readonly IMetadataStoreSchemaDefinitions _metadataStoreDefinitions;
		private readonly uint _maxMetadataQueueLength;
		private readonly bool _useSchemaAwareEvaluator;
		private readonly string _metadataTableName;
		private const uint InsertDelayOnErrorInMilleseconds = 5000;

		public MetadataStoreCoreContainer(IMetadataStoreSchemaDefinitions metadataStoreDefinitions,
		                                  MetadataStoreEventsManager metadataStoreEventsManager,
		                                  IDatabaseConnectionFactory databaseConnectionFactory,
			IComponentLogger<MetadataInserterEvents> componentLogger, string metadataTableName,
		                                  uint maxMetadataQueueLength = 10 * 1000, 
		                                  bool useSchemaAwareEvaluator = true )
		{
			_metadataTableName = metadataTableName;
			_componentLogger = componentLogger;

			_metadataStoreDefinitions = metadataStoreDefinitions;
			_maxMetadataQueueLength = maxMetadataQueueLength;
			_useSchemaAwareEvaluator = useSchemaAwareEvaluator;
			_metadataStoreEventsManager = metadataStoreEventsManager;

			DatabaseConnectionFactory = databaseConnectionFactory;

			// The validator must exist before SetupMetadataAgents runs, because that method hands
			// it to the synchronous inserter.
			MetadataValidator = new MetadataValidator(PayloadSchemaSet);

			SetupMetadataAgents();
		}

		public IMetadataInserter SyncMetadataInserter { get; private set; }
		public IAsyncMetadataInserter AsyncMetadataInserter { get; private set; }
		public IMetadataProvider MetadataProvider { get; private set; }
		public IMetadataCleaner MetadataCleaner { get; private set; }
		public IMetadataUpdater MetadataUpdater { get; private set; }
		public IDatabaseConnectionFactory DatabaseConnectionFactory { get; private set; }
		public IMetadataValidator MetadataValidator { get; private set; }

		/// <summary>
		/// The asynchronous inserter is disposed before the executer that runs its jobs.
		/// </summary>
		public void Dispose()
		{
			AsyncMetadataInserter.DisposeIfDisposable();
			_metadataInserterJobExecuter.DisposeIfDisposable();
		}

		/// <summary>
		/// Each read of this property parses and compiles a new XmlSchemaSet, so the validator, the
		/// inserter and the updater each receive a separate instance.
		/// </summary>
		private XmlSchemaSet PayloadSchemaSet
		{
			get
			{
				var payloadSchemaSet = new XmlSchemaSet();

				using (var schemaStringReader = new StringReader(_metadataStoreDefinitions.PayloadSchemaDefinition))
				{
					// Any problem reported while reading the schema, warnings included, is
					// rethrown, so a bad payload schema definition makes construction fail.
					var schema = XmlSchema.Read(schemaStringReader, (_, args) => { throw args.Exception; });
					payloadSchemaSet.Add(schema);
				}

				// The set is compiled before it is handed out for validation and typed evaluation.
				payloadSchemaSet.Compile();
				return payloadSchemaSet;
			}
		}

		private void SetupMetadataAgents()
		{
			SyncMetadataInserter = new SqlServerMetadataInserter(
				DatabaseConnectionFactory,
				_metadataStoreDefinitions.DatabaseSchemaDefinition,
				PayloadSchemaSet,
				MetadataValidator,
				_metadataTableName, _useSchemaAwareEvaluator);

			// The executer must exist before the asynchronous inserter, which receives it along
			// with SyncMetadataInserter.
			_metadataInserterJobExecuter = CreateMetadataInserterJobExecuter();

			AsyncMetadataInserter = new AsyncMetadataInserter(_metadataInserterJobExecuter, SyncMetadataInserter, _metadataStoreEventsManager, InsertDelayOnErrorInMilleseconds,
				DatabaseConnectionFactory, _componentLogger);

			var filteringExpressionProcessor = CreateFilteringExpressionProcessor();

			MetadataCleaner = new SqlServerMetadataCleaner(DatabaseConnectionFactory,
				filteringExpressionProcessor, _metadataTableName);

			MetadataProvider = new SqlServerMetadataProvider(DatabaseConnectionFactory, 
				filteringExpressionProcessor, _metadataTableName);

			// The updater is created after MetadataProvider because it reads records through it;
			// it gets the plain SQL provider, not a transaction-scope decorator.
			MetadataUpdater = new SqlServerMetadataUpdater(MetadataProvider, DatabaseConnectionFactory,
				_metadataStoreDefinitions.DatabaseSchemaDefinition, PayloadSchemaSet, _metadataTableName, _useSchemaAwareEvaluator);
		}

		private ExceptionHandlingJobExecuter CreateMetadataInserterJobExecuter()
		{
			// Jobs wait in a blocking queue capped at _maxMetadataQueueLength, which is 10,000 by
			// default; on cleanup the executer waits for queued jobs to complete.
			return new ExceptionHandlingJobExecuter(new JobExecuteQueue(new BlockingQueue<Job>(
				new LimitedQueue<Job>((int) _maxMetadataQueueLength)), JobExecuterCleanupBehaviour.WaitForJobsCompletion),
				new BackgroundTaskJobExceptionHandlingStrategy());
		}

		private static IFilteringExpressionProcessor CreateFilteringExpressionProcessor()
		{
			var rootProcessor = new FirstHandlingFilteringExpressionProcessor();
			// Processors is set after construction because the aggregated processor needs the root
			// being configured. Being given the root, it can send nested expressions back through
			// the full processor list.
			rootProcessor.Processors = new IFilteringExpressionProcessor[]
			                           {
			                           	new AggregatedExpressionProcessor(rootProcessor),
			                           	new AlwaysPositivePredicateExpressionProcessor(),
			                           	new AlwaysNegativePredicateExpressionProcessor(),
										new BinaryPredicateExpressionProcessor(),
										new EnumerationPredicateExpressionProcessor(),
										new RangePredicateExpressionProcessor(),
										new AdObjectsFilteringExpressionProcessor(),
			                           };
			return rootProcessor;
		}
	}
}
