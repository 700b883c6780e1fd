using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Repositories.Interfaces;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace Flash.Storages.Entities.Repositories;

/// <inheritdoc />
public class FlashPlateRepository : IFlashPlateRepository
{
    private readonly FlashDbContext _dbContext;

    public FlashPlateRepository(FlashDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task<int?> GetFlashPlateId(string uuid)
    {
        return await _dbContext.FlashPlates.Where(p => p.Uuid == uuid).Select(p => (int?)p.Id).FirstOrDefaultAsync();
    }

    public async Task<int> SavePlateAsync(FlashPlateInfo plateInfo)
    {
        var plate = await _dbContext.FlashPlates.FirstOrDefaultAsync(p => p.Uuid == plateInfo.Uuid);
        if (plate is null)
        {
            plate = new FlashPlate { Uuid = plateInfo.Uuid };
            await _dbContext.FlashPlates.AddAsync(plate);
        }

        plate.Barcode = plateInfo.Barcode;
        plate.PlateInfo = JsonConvert.SerializeObject(plateInfo);
        await _dbContext.SaveChangesAsync();
        return plate.Id;
    }
}
