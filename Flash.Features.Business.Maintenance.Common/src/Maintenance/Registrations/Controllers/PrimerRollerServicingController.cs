/*
 * Drives primer roller servicing for admin users. A plate is moved into the primer through the
 * shared service operator. Filling is run by identifier, and the plate is returned, through the
 * primer servicing service, with each call wrapped by Execute.
 */
using Flash.Common.ControllerBase;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Servicing.Abstractions;
using Flash.NorvoLio.Client.Attributes;
using Flash.NorvoLio.Client.Permissions;
using Talbetra.Flash.Common.Logger;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Controllers
{
    [ApiController]
    [Route("api/servicing/primer-roller")]
    [NorvoLioAuthorization(new NorvoLioPermission[]
    {
        NorvoLioPermission.Flash_Common_AdminFunctions
    })]
    public class PrimerRollerServicingController : Flash.Common.ControllerBase.ControllerBase
    {
        private readonly IPrimerRollerServicingService _primeServicing;
        private readonly IServiceOperator _serviceOperator;

        public PrimerRollerServicingController(IPrimerRollerServicingService primeServicing, ICSWLogger logger, IServiceOperator serviceOperator)
            : base(logger)
        {
            _primeServicing = primeServicing;
            _serviceOperator = serviceOperator;
        }

        // Unlike the other two endpoints, this move goes through the service operator rather than
        // the primer servicing service.
        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("store/{barcode}")]
        public ServiceResponse<bool> MovePlateToPrimer(string barcode) => Execute(() => _serviceOperator.MovePlateToPrimer(barcode));

        // The uuid route value is passed unchanged to the filling run.
        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("run/{uuid}")]
        public ServiceResponse<bool> PrimeFilling(string uuid) => Execute(() => _primeServicing.PrimeFilling(uuid));

        // The barcode identifies the plate to return, and nothing here ties it to an earlier store
        // call.
        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("return/{barcode}")]
        public ServiceResponse<bool> ReturnPlateFromPrimer(string barcode) => Execute(() => _primeServicing.ReturnPlateFromPrimer(barcode));
    }
}
