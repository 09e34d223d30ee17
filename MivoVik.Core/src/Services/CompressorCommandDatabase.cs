/*
 * Stores remote compressor commands in a local SQLite table through sqlite-net's async connection.
 * The constructor recreates the table, so each instance starts empty. A command counts as executed
 * once any of ErrorReturned1, Complete or ErrorLog is non-empty. The list and count queries split
 * rows on that rule, and the non-executed filter is its exact complement, so every row falls in
 * exactly one set. Most methods log failures through NLog and return a sentinel instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using NLog;

using SQLite;

using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public class CompressorCommandDatabase : IDisposable
    {
        readonly SQLiteAsyncConnection _database;

        public CompressorCommandDatabase(string dbPath)
        {
            _database = new SQLiteAsyncConnection(dbPath);
            CreateTable();
        }

        void CreateTable()
        {
            // The table is dropped before it is created, so commands stored by an earlier instance
            // at the same path are discarded. Both calls block until done, so the table exists
            // before the constructor returns.
            _database.DropTableAsync<CompressorRemoteCommand>().Wait();
            _database.CreateTableAsync<CompressorRemoteCommand>().Wait();
        }

        public async Task<int> AddCommand(CompressorRemoteCommand command)
        {
            var res = -1;
            // Insertion happens only if no row has this ID. An existing ID returns -1 and leaves
            // the stored row unchanged, so callers can tell a duplicate from an insert by the
            // result.
            if ((await _database.Table<CompressorRemoteCommand>().FirstOrDefaultAsync(cmd => cmd.ID == command.ID)) ==
                null)
            {
                res = await _database.InsertOrReplaceAsync(command);
            }

            return res;
        }

        public async Task<List<CompressorRemoteCommand>> GetExecutedCommands()
        {
            try
            {
                return await _database.Table<CompressorRemoteCommand>().Where(
                    cmd =>
                        !(string.IsNullOrEmpty(cmd.ErrorReturned1)) ||
                        !(string.IsNullOrEmpty(cmd.Complete)) ||
                        !(string.IsNullOrEmpty(cmd.ErrorLog))
                ).ToListAsync();
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                // A failed query returns null, not an empty list, so callers must check for null
                // before iterating.
                return null;
            }
        }

        public async Task<List<CompressorRemoteCommand>> GetNonExecutedCommands()
        {
            try
            {
                return await _database.Table<CompressorRemoteCommand>().Where(
                    cmd =>
                        (string.IsNullOrEmpty(cmd.ErrorReturned1)) &&
                        (string.IsNullOrEmpty(cmd.Complete)) &&
                        (string.IsNullOrEmpty(cmd.ErrorLog))
                ).ToListAsync();
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                return null;
            }
        }

        public async Task<int> GetExecutedCommandsCount()
        {
            try
            {
                return await (_database.Table<CompressorRemoteCommand>().CountAsync(
                    cmd =>
                        !(string.IsNullOrEmpty(cmd.ErrorReturned1)) ||
                        !(string.IsNullOrEmpty(cmd.Complete)) ||
                        !(string.IsNullOrEmpty(cmd.ErrorLog))
                ));
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                // -1 marks a failed count, so it can be told apart from a real count of zero.
                return -1;
            }
        }

        public async Task<int> GetNonExecutedCommandsCount()
        {
            try
            {
                return await _database.Table<CompressorRemoteCommand>().CountAsync(
                    cmd =>
                        (string.IsNullOrEmpty(cmd.ErrorReturned1)) &&
                        (string.IsNullOrEmpty(cmd.Complete)) &&
                        (string.IsNullOrEmpty(cmd.ErrorLog))
                );
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                return -1;
            }
        }

        public async Task UpdateCommand(CompressorRemoteCommand command)
        {
            try
            {
                await _database.UpdateAsync(command);
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so the caller cannot tell that the update
                // failed.
                LogManager.GetCurrentClassLogger().Error(e);
            }
        }

        public async Task UpdateCommands(List<CompressorRemoteCommand> commands)
        {
            foreach (var command in commands)
            {
                // Unlike UpdateCommand, this loop catches nothing. One failing update throws to
                // the caller and skips the rest, while the updates before it stay written.
                await _database.UpdateAsync(command);
            }
        }

        public async Task<int> DeleteCommand(CompressorRemoteCommand command)
        {
            try
            {
                // Returns the number of rows removed as reported by sqlite-net, or -1 after
                // logging an error.
                return await _database.DeleteAsync(command);
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                return -1;
            }
        }

        public async Task Close()
        {
            // Close the connection to the database.
            await _database.CloseAsync();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
