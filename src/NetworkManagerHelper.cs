/*
 * Helpers for waiting on PlayFab calls inside Unity coroutines and for reporting a sign-in
 * outcome. A coroutine yields a WaitForPlayFabRequest, and the request's callback calls one of the
 * Complete overloads. The coroutine then resumes with Result and Error set.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.SharedModels;

public class WaitForPlayFabRequest<T> : CustomYieldInstruction where T : PlayFabResultCommon {
    public T Result;
    public PlayFabError Error;

    bool complete = false;
    /// <summary>
    /// Unity checks keepWaiting each frame. It turns false only after a Complete overload runs, and
    /// nothing resets it, so one instance serves one request.
    /// </summary>
    public override bool keepWaiting => complete == false;

    public void Complete(T r, PlayFabError e) {
        this.Result = r;
        this.Error = e;
        this.complete = true;
    }

    public void Complete(T r) {
        this.Result = r;
        this.Error = null;
        this.complete = true;
    }

    public void Complete(PlayFabError e) {
        this.Result = null;
        this.Error = e;
        this.complete = true;
    }
}
public class PlayFabSigninResult {
    public PlayFabError error;
    /// <summary>
    /// Success means there is no error, and ResultWithSuccess leaves error null.
    /// </summary>
    public bool IsError => this.error != null;
    public bool IsSuccess => this.error == null;
    /// <summary>
    /// Gives null on success, because of the null-conditional access.
    /// </summary>
    public string ErrorMessage => this.error ?.ErrorMessage;

    public static PlayFabSigninResult ResultWithSuccess() {
        return new PlayFabSigninResult();
    }

    public static PlayFabSigninResult ResultWithError(PlayFabError error) {
        return new PlayFabSigninResult() { error = error };
    }
}
