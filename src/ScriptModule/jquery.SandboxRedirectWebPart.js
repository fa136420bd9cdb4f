// Page script of the sandbox redirect web part: once the page is ready, sends the browser to the
// address that the part wrote into its hidden field, when the field holds one.
jQuery(function ($) {
    var url = $("#divRedirect input[id$='hdnRedirectUrl']").val();
    if (url) {
        window.location.href = url;
    }
});
