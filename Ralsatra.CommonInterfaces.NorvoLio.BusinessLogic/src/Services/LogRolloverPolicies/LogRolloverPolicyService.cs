/*
 * Validates a log rollover policy, stores it as the single LogRolloverPolicy row, and pushes it
 * into the static LogRolloverPolicyManager, which also serves reads. Save checks the flag
 * combination first, then the fields each chosen flag needs, and touches storage only when every
 * check passes. The manager is updated last, after Add or Update completes.
 */
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Enums;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.LogRolloverPolicies.Interface;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.LogRolloverPolicies;

public class LogRolloverPolicyService : ILogRolloverPolicyService
{
    public LogRolloverPolicyService(IRepository repository, ILogger<LogRolloverPolicyService> logger)
    {
        _repository = repository;
        _logger = logger;
    }

    #region Methods

    [ExcludeFromCodeCoverage]
    public LogRolloverPolicyViewModel Get()
    {
        _logger.LogInformation("Retrieving log rollover policies.");

        // Reads come from the manager's in-memory view model, not the repository; a null result
        // becomes a NotFoundException.
        var viewModel = LogRolloverPolicyManager.GetViewModel();

        if (viewModel == null)
        {
            throw new NotFoundException("Log's rollover policies not found");
        }

        return viewModel;
    }

    public async Task Save(LogRolloverPolicyViewModel viewModel, string userId)
    {
        _logger.LogInformation("Saving log rollover policies.");

        // Masking with Memory|Time and comparing the result to the original rejects any bit
        // outside those two. Memory, Time, both or neither pass, while a value carrying any other
        // bit fails.
        if ((viewModel.RolloverPolicy & (LogRolloverPolicyFlags.Memory | LogRolloverPolicyFlags.Time)) !=
            viewModel.RolloverPolicy)
        {
            throw new ValidationException($"{viewModel.RolloverPolicy} is an incorrect value for {nameof(LogRolloverPolicyViewModel.RolloverPolicy)}");
        }

        // Memory needs AllocatedMemory plus two fractions strictly between 0 and 1, so 0.25 passes
        // while 0 or 1 fails.
        if ((viewModel.RolloverPolicy & LogRolloverPolicyFlags.Memory) != 0)
        {
            if (!viewModel.AllocatedMemory.HasValue)
            {
                throw new ValidationException($"{nameof(LogRolloverPolicyViewModel.AllocatedMemory)} must have a value");
            }

            if (!viewModel.PercentageOfRemoving.HasValue)
            {
                throw new ValidationException($"{nameof(LogRolloverPolicyViewModel.PercentageOfRemoving)} must have a value");
            }

            if (viewModel.PercentageOfRemoving <= decimal.Zero || viewModel.PercentageOfRemoving >= decimal.One)
            {
                throw new ValidationException($"{nameof(LogRolloverPolicyViewModel.PercentageOfRemoving)} must be between 0 and 1");
            }

            if (!viewModel.PercentageThresholdOfRemoving.HasValue)
            {
                throw new ValidationException($"{nameof(LogRolloverPolicyViewModel.PercentageThresholdOfRemoving)} must have a value");
            }

            if (viewModel.PercentageThresholdOfRemoving <= decimal.Zero || viewModel.PercentageThresholdOfRemoving >= decimal.One)
            {
                throw new ValidationException($"{nameof(LogRolloverPolicyViewModel.PercentageThresholdOfRemoving)} must be between 0 and 1");
            }
        }

        // Time needs only DaysToLive, and its value is not range-checked.
        if ((viewModel.RolloverPolicy & LogRolloverPolicyFlags.Time) != 0)
        {
            if (!viewModel.DaysToLive.HasValue)
            {
                throw new ValidationException($"{nameof(LogRolloverPolicyViewModel.DaysToLive)} must have a value");
            }
        }

        // GetEntity with no filter fetches the existing policy row; when none exists, a new entity
        // is built.
        var logRolloverPolicy = await _repository.GetEntity<LogRolloverPolicy>();
        if (logRolloverPolicy == null)
        {
            logRolloverPolicy = new LogRolloverPolicy();
        }

        // All fields are copied as given, including ones the chosen flags do not use.
        logRolloverPolicy.RolloverPolicy = viewModel.RolloverPolicy;
        logRolloverPolicy.DaysToLive = viewModel.DaysToLive;
        logRolloverPolicy.AllocatedMemory = viewModel.AllocatedMemory;
        logRolloverPolicy.PercentageOfRemoving = viewModel.PercentageOfRemoving;
        logRolloverPolicy.PercentageThresholdOfRemoving = viewModel.PercentageThresholdOfRemoving;

        // A default Id marks the entity as never stored, which chooses Add over Update.
        if (logRolloverPolicy.Id == default)
        {
            await _repository.Add(logRolloverPolicy, userId);
        }
        else
        {
            await _repository.Update(logRolloverPolicy, userId);
        }

        // The manager gets the incoming view model only after the row is written, so a failing Add
        // or Update leaves it unchanged.
        LogRolloverPolicyManager.Set(viewModel);
    }

    #endregion

    #region Fields

	    private readonly ILogger<LogRolloverPolicyService> _logger;
	    private readonly IRepository _repository;

	    #endregion
}
