/*
 * Passes on-premise settings work straight through to one OnPremiseMSA instance created in the
 * constructor. Insert, fetch, update and the existence check all go to that same instance, and
 * each method returns that instance's result unchanged.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using Realms;
using AlteRix.Services;
using System.Net.Http;

namespace AlteRix
{
    public class AdvancedSettingsViewModel
    {
        private readonly OnPremiseMSA onPremise;
        public AdvancedSettingsViewModel()
        {
            onPremise = new OnPremiseMSA();
        }

        public int InsertOnPremise(OnPremiseMSA onPremiseMSA)
        {
           return onPremise.InsertOnPremiseMSA(onPremiseMSA);
        }

        public List<OnPremiseMSA>GetOnPremise()
        {
            return onPremise.GetOnPremise();
        }

        public bool UpdateOnPremise(OnPremiseMSA onPremiseMSA)
        {
           return onPremise.UpdateOnPremise(onPremiseMSA);
        }

        public bool IsOnPremiseExist(OnPremiseMSA onPremiseMSA)
        {
            return onPremise.IsOnPremiseExist(onPremiseMSA);
        }
    }
}
