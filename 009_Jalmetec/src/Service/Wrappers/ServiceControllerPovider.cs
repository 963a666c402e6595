/*
 * Creates a ServiceController for the given service name and returns it wrapped in a new
 * ControllerProxy.
 */
using System.ServiceProcess;

namespace Jalmetec.Service.Wrappers {
    public class ServiceControllerPovider {
        public ControllerProxy GetServiceController(string name) {
            return new ControllerProxy(new ServiceController(name));
        }
    }
}
