// Google sign-in for GoogleSignInButton, on Google Identity Services (the page loads its client
// script). The button hands the ID token it gets to the component's OnGoogleCredentialReceived.
window.melneviaGoogleSignIn = {
    renderButton: function (elementId, clientId, dotNetRef) {
        google.accounts.id.initialize({
            client_id: clientId,
            callback: response => dotNetRef.invokeMethodAsync('OnGoogleCredentialReceived', response.credential)
        });
        google.accounts.id.renderButton(document.getElementById(elementId), { theme: 'outline', size: 'large' });
    },

    // Outside a browser page (the app's web view) sign-in opens in the system browser; Google
    // sends the ID token in the fragment of redirectUri, whose page hands it back to the app.
    openExternalSignIn: function (clientId, redirectUri) {
        const query = new URLSearchParams({
            client_id: clientId,
            redirect_uri: redirectUri,
            response_type: 'id_token',
            scope: 'openid email profile',
            nonce: crypto.randomUUID()
        });
        window.open('https://accounts.google.com/o/oauth2/v2/auth?' + query, '_blank');
    }
};
