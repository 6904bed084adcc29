// Light or dark Bootstrap theme (data-bs-theme on <html>), kept in localStorage. Loaded in the
// page head, so a stored choice applies before the first paint; the settings screen reads and
// sets it through window.melneviaTheme.
(function () {
    const key = 'melnevia-dark-mode';
    const apply = dark => document.documentElement.setAttribute('data-bs-theme', dark ? 'dark' : 'light');
    const stored = localStorage.getItem(key);
    if (stored !== null) apply(stored === 'true');

    window.melneviaTheme = {
        getDarkMode: () => document.documentElement.getAttribute('data-bs-theme') !== 'light',
        setDarkMode: dark => {
            localStorage.setItem(key, String(dark));
            apply(dark);
        }
    };
})();
