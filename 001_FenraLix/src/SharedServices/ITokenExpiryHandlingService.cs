/*
 * Takes a web API call's headers, the current page model and a retry action and returns a boolean
 * task, and also exposes a log-out command.
 */
using FreshMvvm;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenraLix.SharedServices
{
    public interface ITokenExpiryHandlingService
    {
        Task<bool> HandleChallengeFromWebApi(IList<Parameter> Headers, FreshBasePageModel page, Action retryAction);
        Xamarin.Forms.Command LogOutCommand { get; }
    }
}
