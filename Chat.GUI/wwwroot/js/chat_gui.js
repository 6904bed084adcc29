// Chat.GUI interop (JS/Interop.cs): scrolls the element with the given id to its end.
export function scrollToEnd(id) {
    const element = document.getElementById(id);
    if (element) {
        element.scrollTop = element.scrollHeight;
    }
}
