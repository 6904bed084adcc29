/*
 * Serves a fixed catalog of three JavaScript modules held in memory: data helpers, bar and pie
 * chart rendering into a page element, and a mock network API. Descriptors in _availableModules
 * are for listing, while the source text, written as ES modules with export declarations, sits in
 * _moduleContents under the same Id. Both collections are filled once in the constructor, and the
 * methods shown here only read them. Callers list modules with GetAvailableModulesAsync, then
 * fetch source by a chosen Id with GetModuleCodeAsync; both return already completed tasks, so no
 * I/O is awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic.Services;

public class JavaScriptModuleService : IJavaScriptModuleService
{
    /// <summary>
    /// Maps module Id to source text using the default case-sensitive string comparison. Each Id
    /// listed in _availableModules needs an entry here, or GetModuleCodeAsync throws for a module
    /// that callers were told exists. In the dataUtils source, calculateAverage returns 0 for a
    /// missing or empty array and otherwise sum over count, so [2, 4, 9] gives 5. sortBy sorts a
    /// copy and leaves the input array untouched, and groupBy builds an object keyed by each item's
    /// value for the given key.
    /// </summary>
    private readonly Dictionary<string, string> _moduleContents;
    /// <summary>
    /// The order of this list is the order callers get back from GetAvailableModulesAsync.
    /// </summary>
    private readonly List<JavaScriptModule> _availableModules;
    
    public JavaScriptModuleService()
    {
        // Entries carry only display metadata; adding a module means adding a descriptor here and
        // its source under the same Id below.
        _availableModules = new List<JavaScriptModule>
        {
            new JavaScriptModule
            {
                // This exact string is the lookup key in _moduleContents; for example, "DataUtils"
                // would not match.
                Id = "dataUtils",
                Name = "Data Utilities",
                Description = "Utility functions for data manipulation and formatting"
            },
            new JavaScriptModule
            {
                Id = "chartLibrary",
                Name = "Chart Library",
                Description = "Simple charting capabilities for data visualization"
            },
            new JavaScriptModule
            {
                Id = "networkUtils",
                Name = "Network Utilities",
                Description = "Functions for handling network operations in the sandbox"
            }
        };
        
        // In chartLibrary, both renderers log an error and return early when data is empty or the
        // container id is not found; the default container id is 'sandbox-container'. With 4 bars,
        // each bar is 80/4 = 20% wide and placed at index*25 + 2.5%, so index 1 starts at 27.5%.
        // Height grows to value/max*80% after a delay of 100*index ms, so value 25 against max 50
        // reaches 40%. Pie slices span value/total*360 degrees, shifted by -90 so the first slice
        // starts at the top. A slice over 180 degrees sets the large-arc flag. Slices without a
        // color get hue index*137.5 mod 360, so the fourth is 52.5.
        _moduleContents = new Dictionary<string, string>
        {
            ["dataUtils"] = @"
// Data Utilities Module
export function formatCurrency(value, currency = 'USD') {
  return new Intl.NumberFormat('en-US', { style: 'currency', currency }).format(value);
}

export function formatDate(date, format = 'en-US') {
  return new Date(date).toLocaleDateString(format);
}

export function calculateAverage(numbers) {
  if (!numbers || numbers.length === 0) return 0;
  return numbers.reduce((sum, num) => sum + num, 0) / numbers.length;
}

export function sortBy(array, key) {
  return [...array].sort((a, b) => {
    if (a[key] < b[key]) return -1;
    if (a[key] > b[key]) return 1;
    return 0;
  });
}

export function groupBy(array, key) {
  return array.reduce((result, item) => {
    (result[item[key]] = result[item[key]] || []).push(item);
    return result;
  }, {});
}
",
            ["chartLibrary"] = @"
// Simple Chart Library
export function renderBarChart(data, container = 'sandbox-container') {
  if (!data || !data.length) {
    console.error('No data provided for chart');
    return;
  }
  
  const containerElement = document.getElementById(container);
  if (!containerElement) {
    console.error(`Container element ${container} not found`);
    return;
  }
  
  // Create chart wrapper
  const chartWrapper = document.createElement('div');
  chartWrapper.style.width = '100%';
  chartWrapper.style.height = '300px';
  chartWrapper.style.border = '1px solid #ddd';
  chartWrapper.style.padding = '10px';
  chartWrapper.style.marginTop = '10px';
  chartWrapper.style.position = 'relative';
  
  // Find the max value for scaling
  const maxValue = Math.max(...data.map(d => d.value));
  
  // Create bars
  data.forEach((item, index) => {
    const bar = document.createElement('div');
    bar.style.position = 'absolute';
    bar.style.bottom = '0';
    bar.style.width = `${80 / data.length}%`;
    bar.style.left = `${(index * 100 / data.length) + 10/data.length}%`;
    bar.style.backgroundColor = item.color || '#007bff';
    
    // Animate height
    bar.style.height = '0';
    bar.style.transition = 'height 1s ease-in-out';
    
    // Create label
    const label = document.createElement('div');
    label.style.position = 'absolute';
    label.style.bottom = '-25px';
    label.style.width = '100%';
    label.style.textAlign = 'center';
    label.style.fontSize = '12px';
    label.innerText = item.label;
    
    // Create value label
    const valueLabel = document.createElement('div');
    valueLabel.style.position = 'absolute';
    valueLabel.style.top = '-20px';
    valueLabel.style.width = '100%';
    valueLabel.style.textAlign = 'center';
    valueLabel.style.fontSize = '12px';
    valueLabel.innerText = item.value;
    
    // Append to bar
    bar.appendChild(label);
    bar.appendChild(valueLabel);
    
    // Append to wrapper
    chartWrapper.appendChild(bar);
    
    // Trigger animation
    setTimeout(() => {
      bar.style.height = `${(item.value / maxValue) * 80}%`;
    }, 100 * index);
  });
  
  // Append wrapper to container
  containerElement.appendChild(chartWrapper);
  
  return chartWrapper;
}

export function renderPieChart(data, container = 'sandbox-container') {
  if (!data || !data.length) {
    console.error('No data provided for chart');
    return;
  }
  
  const containerElement = document.getElementById(container);
  if (!containerElement) {
    console.error(`Container element ${container} not found`);
    return;
  }
  
  // Calculate total
  const total = data.reduce((sum, item) => sum + item.value, 0);
  
  // Create SVG element
  const svgNS = 'http://www.w3.org/2000/svg';
  const svg = document.createElementNS(svgNS, 'svg');
  svg.setAttribute('width', '300');
  svg.setAttribute('height', '300');
  svg.style.margin = '10px auto';
  svg.style.display = 'block';
  
  // Create a group for the pie chart
  const g = document.createElementNS(svgNS, 'g');
  g.setAttribute('transform', 'translate(150,150)');
  
  // Add the group to the SVG
  svg.appendChild(g);
  
  // Create legend
  const legend = document.createElement('div');
  legend.style.display = 'flex';
  legend.style.flexWrap = 'wrap';
  legend.style.justifyContent = 'center';
  legend.style.marginTop = '10px';
  
  // Draw slices
  let startAngle = 0;
  data.forEach((item, index) => {
    // Calculate angles
    const percentage = item.value / total;
    const angle = percentage * 360;
    const endAngle = startAngle + angle;
    
    // Calculate coordinates
    const startRadians = (startAngle - 90) * Math.PI / 180;
    const endRadians = (endAngle - 90) * Math.PI / 180;
    
    const x1 = Math.cos(startRadians) * 100;
    const y1 = Math.sin(startRadians) * 100;
    const x2 = Math.cos(endRadians) * 100;
    const y2 = Math.sin(endRadians) * 100;
    
    // Create path for slice
    const path = document.createElementNS(svgNS, 'path');
    const largeArcFlag = angle > 180 ? 1 : 0;
    path.setAttribute('d', `M 0 0 L ${x1} ${y1} A 100 100 0 ${largeArcFlag} 1 ${x2} ${y2} Z`);
    path.setAttribute('fill', item.color || `hsl(${index * 137.5 % 360}, 70%, 60%)`);
    path.setAttribute('stroke', '#fff');
    path.setAttribute('stroke-width', '1');
    
    // Add tooltip
    path.setAttribute('data-label', `${item.label}: ${Math.round(percentage * 100)}%`);
    path.onmouseover = function() {
      this.setAttribute('opacity', '0.8');
    };
    path.onmouseout = function() {
      this.setAttribute('opacity', '1');
    };
    
    g.appendChild(path);
    
    // Add to legend
    const legendItem = document.createElement('div');
    legendItem.style.display = 'flex';
    legendItem.style.alignItems = 'center';
    legendItem.style.margin = '5px 10px';
    
    const colorBox = document.createElement('div');
    colorBox.style.width = '15px';
    colorBox.style.height = '15px';
    colorBox.style.backgroundColor = path.getAttribute('fill');
    colorBox.style.marginRight = '5px';
    
    const labelText = document.createElement('div');
    labelText.innerText = `${item.label} (${Math.round(percentage * 100)}%)`;
    
    legendItem.appendChild(colorBox);
    legendItem.appendChild(labelText);
    legend.appendChild(legendItem);
    
    startAngle = endAngle;
  });
  
  // Add the SVG and legend to the container
  containerElement.appendChild(svg);
  containerElement.appendChild(legend);
  
  return svg;
}
",
            ["networkUtils"] = @"
// Network Utilities Module
// This module provides mock network functionality for educational purposes

export class MockApi {
  constructor(delay = 500) {
    this.delay = delay;
    this.data = {
      users: [
        { id: 1, name: 'John Doe', email: 'john@example.com', role: 'admin' },
        { id: 2, name: 'Jane Smith', email: 'jane@example.com', role: 'user' },
        { id: 3, name: 'Bob Johnson', email: 'bob@example.com', role: 'user' }
      ],
      products: [
        { id: 101, name: 'Laptop', price: 999.99, inStock: true },
        { id: 102, name: 'Phone', price: 699.99, inStock: true },
        { id: 103, name: 'Tablet', price: 399.99, inStock: false }
      ]
    };
  }
  
  // Simulate network delay
  _delay() {
    return new Promise(resolve => setTimeout(resolve, this.delay));
  }
  
  // GET request
  async get(endpoint) {
    await this._delay();
    
    if (this.data[endpoint]) {
      return { status: 200, data: this.data[endpoint] };
    }
    
    return { status: 404, error: 'Endpoint not found' };
  }
  
  // GET request for single item
  async getById(endpoint, id) {
    await this._delay();
    
    if (!this.data[endpoint]) {
      return { status: 404, error: 'Endpoint not found' };
    }
    
    const item = this.data[endpoint].find(i => i.id === id);
    if (!item) {
      return { status: 404, error: 'Item not found' };
    }
    
    return { status: 200, data: item };
  }
  
  // POST request
  async post(endpoint, data) {
    await this._delay();
    
    if (!this.data[endpoint]) {
      this.data[endpoint] = [];
    }
    
    // Generate ID
    const newId = Math.max(0, ...this.data[endpoint].map(i => i.id)) + 1;
    const newItem = { id: newId, ...data };
    
    this.data[endpoint].push(newItem);
    
    return { status: 201, data: newItem };
  }
  
  // PUT request
  async put(endpoint, id, data) {
    await this._delay();
    
    if (!this.data[endpoint]) {
      return { status: 404, error: 'Endpoint not found' };
    }
    
    const index = this.data[endpoint].findIndex(i => i.id === id);
    if (index === -1) {
      return { status: 404, error: 'Item not found' };
    }
    
    this.data[endpoint][index] = { ...this.data[endpoint][index], ...data };
    
    return { status: 200, data: this.data[endpoint][index] };
  }
  
  // DELETE request
  async delete(endpoint, id) {
    await this._delay();
    
    if (!this.data[endpoint]) {
      return { status: 404, error: 'Endpoint not found' };
    }
    
    const index = this.data[endpoint].findIndex(i => i.id === id);
    if (index === -1) {
      return { status: 404, error: 'Item not found' };
    }
    
    const deletedItem = this.data[endpoint][index];
    this.data[endpoint] = this.data[endpoint].filter(i => i.id !== id);
    
    return { status: 200, data: deletedItem };
  }
}

export function fetchMockData(endpoint) {
  const mockApi = new MockApi();
  return mockApi.get(endpoint);
}

export function simulateNetworkRequest(url, options = {}) {
  return new Promise((resolve, reject) => {
    console.log(`Simulating request to: ${url}`);
    
    // Add random delay between 200-800ms
    const delay = 200 + Math.random() * 600;
    
    setTimeout(() => {
      // Randomly succeed (90%) or fail (10%)
      if (Math.random() > 0.1) {
        resolve({
          ok: true,
          status: 200,
          json: () => Promise.resolve({
            success: true,
            timestamp: new Date().toISOString(),
            url,
            method: options.method || 'GET',
            data: { message: 'This is simulated data from the mock request' }
          })
        });
      } else {
        reject(new Error('Network request failed (simulated)'));
      }
    }, delay);
  });
}
"
        };
    }
    
    /// <summary>
    /// Returns the stored list without copying it, wrapped in a completed task; the three
    /// descriptors always come in the order set in the constructor.
    /// </summary>
    public Task<IEnumerable<JavaScriptModule>> GetAvailableModulesAsync()
    {
        return Task.FromResult(_availableModules.AsEnumerable());
    }
    
    /// <summary>
    /// The module Id must be non-empty and must match a key exactly; there is no fallback or
    /// partial match.
    /// </summary>
    public Task<string> GetModuleCodeAsync(string moduleId)
    {
        // Null, empty and unknown ids all end in the same ArgumentException, so callers cannot
        // tell a missing id from a mistyped one except by the message.
        if (string.IsNullOrEmpty(moduleId) || !_moduleContents.ContainsKey(moduleId))
        {
            throw new ArgumentException($"Module with ID '{moduleId}' not found", nameof(moduleId));
        }
        
        // The stored text is returned unchanged. For networkUtils, each MockApi waits its delay
        // (500 ms by default) before answering and returns 404 for unknown endpoints or ids. Ids
        // are compared with ===, so "2" does not match 2. post creates a missing endpoint and
        // assigns max id + 1, starting at 1 when empty. fetchMockData builds a new MockApi on each
        // call, so earlier writes are not seen. simulateNetworkRequest waits 200–800 ms and
        // resolves when Math.random() exceeds 0.1, otherwise it rejects.
        return Task.FromResult(_moduleContents[moduleId]);
    }
}
