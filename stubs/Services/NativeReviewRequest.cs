// Stand-in for the native store review prompt: the request is only printed.
using UnityEngine;

public static class NativeReviewRequest {
    public static void RequestReview() {
        Debug.Log("NativeReviewRequest: store review requested");
    }
}
