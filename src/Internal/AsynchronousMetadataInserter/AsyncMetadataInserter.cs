/*
 * Queues metadata inserts as jobs, and each job retries its insert until it commits, hits a
 * unique-key violation it may ignore, or meets an error it does not retry. Each attempt opens a
 * fresh transaction scope from the caller's factory and a thread connection, then calls the
 * synchronous inserter inside both. Retriable database and transaction failures are reported to
 * the event generator and followed by a fixed pause. Other failures are reported and rethrown out
 * of the job. Dispose only raises a flag, which is checked when an ObjectDisposedException
 * arrives.
 */
using System;
using System.Data.SqlClient;
using System.Threading;
using System.Transactions;
using Enterprise.Backup.MetadataStore.Events;
using Enterprise.Backup.MetadataStore.Internal.Helpers;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common;
using Enterprise.Common.DatabaseAccess;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;

namespace Enterprise.Backup.MetadataStore.Internal.AsynchronousMetadataInserter
{
    internal sealed class AsyncMetadataInserter : IAsyncMetadataInserter, IDisposable
    {
        private readonly IJobExecuter _jobExecuter;
        private readonly IDatabaseConnectionFactory _databaseConnectionFactory;
        private readonly IComponentLogger<MetadataInserterEvents> _componentLogger;
        private readonly IMetadataInserter _metadataInserter;
        private readonly IMetadataStoreEventGenerator _metadataStoreEventGenerator;
        /// <summary>
        /// Pause after each retriable failure; with 500 a failing insert is retried about twice a
        /// second, and with 0 it is retried at once.
        /// </summary>
        private readonly uint _insertDelayOnErrorInMilliseconds;

        /// <summary>
        /// Set by Dispose, it turns a later ObjectDisposedException into a logged, quiet end of the
        /// job instead of a reported and rethrown one.
        /// </summary>
        private bool _isDisposed;

        public AsyncMetadataInserter(
            IJobExecuter jobExecuter,
            IMetadataInserter metadataInserter,
            IMetadataStoreEventGenerator metadataStoreEventGenerator,
            uint insertDelayOnErrorInMilliseconds,
            IDatabaseConnectionFactory databaseConnectionFactory,
            IComponentLogger<MetadataInserterEvents> componentLogger)
        {
            this._jobExecuter = jobExecuter;
            this._metadataInserter = metadataInserter;
            this._metadataStoreEventGenerator = metadataStoreEventGenerator;
            this._insertDelayOnErrorInMilliseconds = insertDelayOnErrorInMilliseconds;
            this._databaseConnectionFactory = databaseConnectionFactory;
            this._componentLogger = componentLogger;
        }

        public void Dispose()
        {
            this._isDisposed = true;
        }

        /// <summary>
        /// Returns as soon as the job is queued; the insert and its callbacks run wherever the
        /// executer runs the job, and onMetadataDropped is handed to the Job alongside the work.
        /// </summary>
        public void InsertMetadata(
            Func<TransactionScope> createTransactionScope,
            Func<Metadata> createMetadataInTransactionScope,
            Action<Metadata> onMetadataInserted,
            Action onTransactionCompleted,
            Action onMetadataDropped,
            bool isUniqueConstraintViolationExpected = false)
        {
            Job job = new Job(
                delegate
                {
                    // Kept across iterations: once a commit outcome was unknown, that attempt may
                    // have stored the row, so a unique-key violation on a later retry ends the job
                    // instead of failing it.
                    bool isTransactionInDoubt = false;

                    while (true)
                    {
                        try
                        {
                            using (TransactionScope transaction = createTransactionScope())
                            {
                                IThreadConnection connection;
                                // When no connection is produced, the failure has already been
                                // reported and the pause taken, so the scope is left uncompleted
                                // and rolled back, and the loop tries again.
                                if (TryCreateThreadConnection(out connection))
                                {
                                    using (connection)
                                    {
                                        this._metadataInserter.TryInsertMetadata(createMetadataInTransactionScope, onMetadataInserted);

                                        // Complete must come before the completion callback and
                                        // the break; leaving the using block without it rolls the
                                        // transaction back. Disposing the scope commits, so the
                                        // callback runs only for a committed insert.
                                        transaction.Complete();
                                        transaction.Dispose();

                                        onTransactionCompleted();

                                        this._componentLogger.Write(MetadataInserterEvents.ObjectMetadataInserted);

                                        break;
                                    }
                                }
                            }
                        }
                        catch (SqlException exception)
                        {
                            // On a duplicate key, stop quietly when the caller expected it or an
                            // earlier in-doubt attempt may have inserted the same row; otherwise
                            // report it and let the exception end the job.
                            if (SqlExceptionHelper.IsUniqueElementException(exception))
                            {
                                if (isTransactionInDoubt || isUniqueConstraintViolationExpected)
                                {
                                    break;
                                }

                                this._metadataStoreEventGenerator.OnExceptionHappened(exception);

                                throw;
                            }

                            // Any other SQL error is treated as transient: it is reported,
                            // followed by a pause and a retry.
                            this.ProcessDatabaseRelatedException(exception);
                        }
                        catch (TransactionInDoubtException exception)
                        {
                            isTransactionInDoubt = true;

                            this.ProcessDatabaseRelatedException(exception);
                        }
                        catch (TransactionAbortedException exception)
                        {
                            this.ProcessDatabaseRelatedException(exception);
                        }
                        catch (Exception exception)
                        {
                            // An ObjectDisposedException ends the job without a report only after
                            // this inserter was disposed; any other unexpected exception is
                            // reported and rethrown.
                            if (exception is ObjectDisposedException && this._isDisposed)
                            {
                                this._componentLogger.WriteInformation(exception.ConvertToString());
                                break;
                            }

                            this._metadataStoreEventGenerator.OnExceptionHappened(exception);

                            throw;
                        }
                    }
                },
                onMetadataDropped);

            this._jobExecuter.Add(job);
        }

        /// <summary>
        /// Returns false whenever construction yields no connection, and construction errors go to
        /// ProcessDatabaseRelatedException through the error handler.
        /// </summary>
        private bool TryCreateThreadConnection(out IThreadConnection connection)
        {
            IThreadConnection resultConnection = null;

            ExceptionHandling.CriticalExceptionSafeHandle(
                () => { resultConnection = new ThreadConnection(this._databaseConnectionFactory); },
                (exception) => { this.ProcessDatabaseRelatedException(exception); });

            connection = resultConnection;
            return resultConnection != null;
        }

        private void ProcessDatabaseRelatedException(Exception exception)
        {
            this._metadataStoreEventGenerator.OnExceptionHappened(exception);

            // Blocks the calling thread for the configured delay before the caller's loop makes
            // its next attempt.
            Thread.Sleep((int)this._insertDelayOnErrorInMilliseconds);
        }
    }
}
