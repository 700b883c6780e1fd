using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Flash.Storages.Entities.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "FirmwareUpdateInfo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DeviceType = table.Column<int>(type: "INTEGER", nullable: false),
                    FirmwareVersion = table.Column<string>(type: "TEXT", nullable: true),
                    FirmwareUpdateRequired = table.Column<bool>(type: "INTEGER", nullable: false),
                    FirmwareUpdateSuccessful = table.Column<bool>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FirmwareUpdateInfo", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "FlashPlates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Uuid = table.Column<string>(type: "TEXT", nullable: true),
                    Barcode = table.Column<string>(type: "TEXT", nullable: true),
                    PlateInfo = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FlashPlates", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SynchronizationTasks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FlashPlateId = table.Column<int>(type: "INTEGER", nullable: true),
                    SynchronizationActivity = table.Column<int>(type: "INTEGER", nullable: false),
                    SynchronizationStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    RunStepId = table.Column<int>(type: "INTEGER", nullable: false),
                    Path = table.Column<string>(type: "TEXT", nullable: true),
                    Parameter1 = table.Column<string>(type: "TEXT", nullable: true),
                    Parameter2 = table.Column<string>(type: "TEXT", nullable: true),
                    Parameter3 = table.Column<string>(type: "TEXT", nullable: true),
                    Parameter4 = table.Column<string>(type: "TEXT", nullable: true),
                    Counter = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    PurgeDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SynchronizationTasks", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SynchronizationTasks_FlashPlates_FlashPlateId",
                        column: x => x.FlashPlateId,
                        principalTable: "FlashPlates",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_FlashPlates_Uuid",
                table: "FlashPlates",
                column: "Uuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SynchronizationTasks_FlashPlateId",
                table: "SynchronizationTasks",
                column: "FlashPlateId");

            migrationBuilder.CreateIndex(
                name: "IX_SynchronizationTasks_SynchronizationStatus",
                table: "SynchronizationTasks",
                column: "SynchronizationStatus");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "FirmwareUpdateInfo");

            migrationBuilder.DropTable(
                name: "SynchronizationTasks");

            migrationBuilder.DropTable(
                name: "FlashPlates");
        }
    }
}
