// JavaScript side of MelneviaJsInterop (034): prompts, scrolling, and the sandbox iframe in which
// the JS apps' modules run. Each module is kept as window.modules[name] inside the sandbox.
let sandbox = null;

export function showPrompt(message) {
    return prompt(message, '');
}

export function scrollToEnd(element) {
    if (element) element.scrollTop = element.scrollHeight;
}

// Prepares the iframe with this id as the sandbox; without one, a hidden iframe is made on first use.
export async function initializeSandbox(iframeId) {
    const frame = document.getElementById(iframeId);
    sandbox = frame ? prepare(frame) : null;
    await sandbox;
}

function getSandbox() {
    if (!sandbox) {
        const frame = document.createElement('iframe');
        frame.setAttribute('sandbox', 'allow-scripts allow-same-origin');
        frame.style.display = 'none';
        document.body.appendChild(frame);
        sandbox = prepare(frame);
    }
    return sandbox;
}

function prepare(frame) {
    const loaded = new Promise(resolve => frame.addEventListener('load', resolve, { once: true }));
    frame.srcdoc = '<!DOCTYPE html><html><head><script>window.modules = {};</script></head><body></body></html>';
    return loaded.then(() => frame.contentWindow);
}

// Runs code in the sandbox; the value of its last expression is the result.
export async function evaluateInSandbox(code, catchOutput) {
    const win = await getSandbox();
    if (!catchOutput) return { success: true, result: await win.eval(code) };
    try {
        return { success: true, result: await win.eval(code) };
    } catch (e) {
        return { success: false, result: String(e) };
    }
}

// Loads source as an ES module inside the sandbox, as window.modules[name].
export async function injectPredefinedModuleInSandbox(name, source) {
    const win = await getSandbox();
    const url = win.URL.createObjectURL(new win.Blob([source], { type: 'text/javascript' }));
    try {
        win.modules[name] = await new win.Function('url', 'return import(url)')(url);
        return true;
    } catch (e) {
        console.error(e);
        return false;
    } finally {
        win.URL.revokeObjectURL(url);
    }
}

export async function callMethod(moduleName, methodName, args) {
    const win = await getSandbox();
    return await win.modules[moduleName][methodName](args);
}
